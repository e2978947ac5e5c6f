/*
 * Contract whose only own member is an event for process state changes.
 */
using System;

namespace Ixtelin.Evnelia.Services.Core
{
	public interface IProcessMonitorService : INativeSDKService
	{
		/// <summary>
		/// 进程状态变化事件
		/// </summary>
		event EventHandler<ProcessStateChangedEventArgs> ProcessStateChanged;
	}
}
