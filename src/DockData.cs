using IXVEVO.Vision.HW.Devices;

namespace IXVEVO.Vision.Dirctr.DNA
{
    /// <summary>
    /// Tells which supported dock a device ID belongs to.
    /// </summary>
    public static class DockData
    {
        /// <summary>
        /// "Hook", "AdicoraA" or "AdicoraD" for the parent device of that dock, else an empty
        /// string.
        /// </summary>
        public static string GetDockCodeNameFromID(string deviceID)
        {
            IDeviceItem device = new DeviceItem();
            device.DeviceID = deviceID;
            if (HookData.IsHook(device))
            {
                return "Hook";
            }
            if (AdicoraAData.IsAdicoraA(device))
            {
                return "AdicoraA";
            }
            if (AdicoraDData.IsAdicoraD(device))
            {
                return "AdicoraD";
            }
            return string.Empty;
        }
    }
}
