/*
 * Declares device and default-speaker change events plus Initlize, which takes an IntPtr.
 */
using Ixtelin.Evnelia.Model.Core;
using System;
namespace Ixtelin.Evnelia.Model
{
	public interface ISystemManager
	{
		event EventHandler<DeviceEvent> DeviceEventChanged;

		event EventHandler DefaultSpeakerDeviceChanged;

		void Initlize(IntPtr intPtr);
	}
}
