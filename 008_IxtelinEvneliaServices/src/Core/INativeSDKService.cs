using System;

namespace Ixtelin.Evnelia.Services.Core
{
	/// <summary>
	/// 包装RMS接口的服务都具有此接口特性
	/// </summary>
	public interface INativeSDKService
	{
		/// <summary>
		/// SDK DLL崩溃事件
		/// </summary>
		event EventHandler<NativeDllCrashedEventArgs> NativeDllCrashed;

		/// <summary>
		/// 卸载模块。作用类似于Dispose
		/// </summary>
		void FreeModule();
	}
}
