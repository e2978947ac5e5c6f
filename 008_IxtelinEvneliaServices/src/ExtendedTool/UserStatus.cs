/*
 * Session states stored as 0 to 2; Online is the default zero.
 */
namespace Ixtelin.Evnelia.Services.ExtendedTool
{
	public enum UserStatus
	{
		/// <summary>
		/// 上线
		/// </summary>
		Online,
		/// <summary>
		/// 主动下线
		/// </summary>
		Offline,
		/// <summary>
		/// 被踢下线
		/// </summary>
		Logout
	}
}
