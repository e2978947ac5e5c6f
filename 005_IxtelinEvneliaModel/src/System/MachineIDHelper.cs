/*
 * Builds a device fingerprint by joining the MAC address, volume serial number and OS id from
 * SystemInfo.GetMachineID with underscores, then Base64-encoding the UTF-8 bytes.
 */
using System;
using System.Text;
using Ixtelin.Evnelia.Model.Core;
using Ixtelin.Evnelia.Model.Utilities;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Emily.Common;

namespace Ixtelin.Evnelia.Model.System
{
    public static class MachineIDHelper
    {
        public static string GetDeviceFingerPrint()
        {
            MachineID id = SystemInfo.GetMachineID();
            // A null part formats as empty text, leaving adjacent underscores such as "A__C".
            string deviceId = string.Format("{0}_{1}_{2}", id.MacAddress, id.VolumeSerialNumber, id.SystemOSId);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(deviceId));
        }


    }
}
