/*
 * Reads and changes display orientation through Win32 display settings, and reads or changes the
 * system auto-rotation preference. RotateScreen and GetLastOrientation both read the current
 * DEVMODE through GetDeviceMode. That helper throws if the settings cannot be read.
 */
using System;

namespace Ixtelin.Evnelia.Services.WindowsSystem
{
	/// <summary>
	/// To rotate Screen
	/// </summary>
	public class RotateScreenService
	{
		/// <summary>
		/// 
		/// To support rotate screen, call this function first, then call other methods of this class
		/// 
		/// </summary>
		public static void ClearAutoRotationPreferences()
		{
			// Orientation preference NONE puts no limit on which orientations the system may use.
			ImportLibrary.WinApi.SetDisplayAutoRotationPreferences(ImportLibrary.WinApi.ORIENTATION_PREFERENCE.ORIENTATION_PREFERENCE_NONE);

		}

		/// <summary>
		/// 
		/// To stop rotate screen, call this function first,then call other methods of this class
		/// 
		/// </summary>
		public static void SetAutoRotationPreferences()
		{
			// Restricts the preferred orientation to landscape.
			ImportLibrary.WinApi.SetDisplayAutoRotationPreferences(ImportLibrary.WinApi.ORIENTATION_PREFERENCE.ORIENTATION_PREFERENCE_LANDSCAPE);
		}

		/// <summary>
		/// Rotate Screen Orientation 
		/// </summary>
		public static void RotateScreen(ScreenOrientation newOri)
		{
			ImportLibrary.WinApi.DEVMODE dm = GetDeviceMode();
			var OldOrientation = (ScreenOrientation)(Int32)(dm.dmDisplayOrientation);
			// Asking for the current orientation writes nothing.
			if (OldOrientation == newOri)
				return;

			// swap width and height
			if (Math.Abs(OldOrientation - newOri) != 2)
			{
				// legacy, nasty hacky but apparently necessary for non-Surface devices!
				uint temp = dm.dmPelsHeight;
				dm.dmPelsHeight = dm.dmPelsWidth;
				dm.dmPelsWidth = temp;
			}
			dm.dmDisplayOrientation = (UInt32)newOri;
			// Flag 0 applies the new mode to the display immediately without saving it to the
			// registry.
			ImportLibrary.WinApi.ChangeDisplaySettings(ref dm, 0);
		}

		/// <summary>
		/// Get Current Screen Orientation
		/// </summary>
		/// <returns></returns>
		public static ScreenOrientation GetLastOrientation()
		{
			ImportLibrary.WinApi.DEVMODE devmode = GetDeviceMode();
			return (ScreenOrientation)devmode.dmDisplayOrientation;
		}
	

		/// <summary>
		/// 
		/// 
		/// Get Screen Orientation Change Enable State
		/// true: Detecting Screen Orientation Rotation is working....
		/// false: not too
		/// 
		/// 
		/// </summary>
		/// <returns></returns>
		public static bool GetAutoRotationState()
		{
			// The state starts as INVALID, so if the call leaves it unchanged the method answers
			// false.
			ImportLibrary.WinApi.tagAR_STATE state = ImportLibrary.WinApi.tagAR_STATE.AR_STATE_INVALID;
			ImportLibrary.WinApi.GetAutoRotationState(ref state);
			return (state == ImportLibrary.WinApi.tagAR_STATE.AR_ENABLED);
		}

		public static void SetAutoRotation()
		{
			SimulateWinAndO_Key();
		}

		private static void SimulateWinAndO_Key()
		{
			// The left Windows key is pressed with the extended-key flag (1), O is pressed (0) and
			// released (2), and the Windows key is released with extended and key-up together (3).
			ImportLibrary.WinApi.keybd_event((byte)ImportLibrary.WinApi.VirtualKeyCode.LWIN, 0, 1, 0);
			ImportLibrary.WinApi.keybd_event((byte)ImportLibrary.WinApi.VirtualKeyCode.VK_O, 0, 0, 0);
			ImportLibrary.WinApi.keybd_event((byte)ImportLibrary.WinApi.VirtualKeyCode.VK_O, 0, 2, 0);
			ImportLibrary.WinApi.keybd_event((byte)ImportLibrary.WinApi.VirtualKeyCode.LWIN, 0, 3, 0);
		}

		private static ImportLibrary.WinApi.DEVMODE GetDeviceMode()
		{
			ImportLibrary.WinApi.DEVMODE dm = new ImportLibrary.WinApi.DEVMODE();
			dm.Initialize();

			// A null device name means the current display, and ENUM_CURRENT_SETTINGS asks for its
			// active mode.
			if (ImportLibrary.WinApi.EnumDisplaySettings(null, ImportLibrary.WinApi.ENUM_CURRENT_SETTINGS, ref dm))
				return dm;
			throw new InvalidOperationException("Get DEVMODE Error");
		}
	}
}
