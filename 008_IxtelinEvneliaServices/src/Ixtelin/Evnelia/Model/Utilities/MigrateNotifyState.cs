/*
 * Migration notice outcomes, valued 0 to 3; close is zero, so an unset field reads as close.
 */
using Ixtelin.Evnelia.Model;

namespace Ixtelin.Evnelia.Model.Utilities
{
	public enum MigrateNotifyState
	{
		/// <summary>
		/// 直接关闭
		/// </summary>
		close = 0,
		/// <summary>
		/// 迁移成功
		/// </summary>
		success = 1,
		/// <summary>
		/// 迁移失败
		/// </summary>
		cancel = 0x2,
		/// <summary>
		/// 隐藏
		/// </summary>
		hide = 0x3,
	}
}
