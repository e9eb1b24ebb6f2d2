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
        /// <summary>
        /// The device ID.
        /// </summary>
        new string DeviceID { get; set; }

        /// <summary>
        /// The device's name.
        /// </summary>
        new string Name { get; set; }

        /// <summary>
        /// The device type.
        /// </summary>
        new string Type { get; set; }

        /// <summary>
        /// The addresses from the root to the device.
        /// </summary>
        new string UsbPath { get; set; }

        /// <summary>
        /// The device's health, "OK" when healthy.
        /// </summary>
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

        /// <summary>
        /// The device's properties by name.
        /// </summary>
        PropertyItemList DeviceProperties { get; }

        /// <summary>
        /// Reaches the device manager for the device.
        /// </summary>
        DeviceController CurrentController { get; }

        /// <summary>
        /// The value of the named property, null for none.
        /// </summary>
        object GetProperty(string name);

        /// <summary>
        /// Sets the named property.
        /// </summary>
        void SetProperty(string name, object value, string type);

        /// <summary>
        /// Takes every field and property of source.
        /// </summary>
        void Copy(IDeviceItem source);
    }
}
