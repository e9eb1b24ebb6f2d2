using IXVEVO.Vision.HW.Cntrl;
using IXVEVO.Vision.HW.PCim;
using IXVEVO.Vision.Utils.Logging;

namespace IXVEVO.Vision.HW.Devices
{
    /// <summary>
    /// A scanned device with its properties and the controller that acts on it.
    /// </summary>
    public interface IDeviceItem : IListDevice
    {
        new string DeviceID { get; set; }

        new string Name { get; set; }

        new string Type { get; set; }

        new string UsbPath { get; set; }

        string Status { get; set; }

        /// <summary>
        /// "Dock" for a sub-device of the dock, empty otherwise.
        /// </summary>
        string SubItemOf { get; set; }

        /// <summary>
        /// The Windows class of the device.
        /// </summary>
        string PNPClass { get; set; }

        /// <summary>
        /// Raises the device's results and notifications.
        /// </summary>
        LoggerEventSvc LogEventSender { get; set; }

        PropertyItemList DeviceProperties { get; }

        DeviceController CurrentController { get; }

        object GetProperty(string name);

        void SetProperty(string name, object value, string type);

        /// <summary>
        /// Takes every field and property of source.
        /// </summary>
        void Copy(IDeviceItem source);
    }
}
