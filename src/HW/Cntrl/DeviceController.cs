using System.Collections.Generic;
using IXVEVO.Vision.HW.PCim;
using IXVEVO.Vision.Utils.Logging;
using WindowsStandIn;

namespace IXVEVO.Vision.HW.Cntrl
{
    /// <summary>
    /// Reaches the device manager for the devices: reads their properties, enables, disables and
    /// flashes them, and reads the system's information.
    /// </summary>
    public class DeviceController
    {
        private ILogger LogOut = new LoggerEngine("IXVEVO.Vision.HW.Cntrl.DeviceController");

        /// <summary>
        /// The properties of every present device, one list per device.
        /// </summary>
        public IList<PropertyItemList> GetPresentDevices()
        {
            LogOut.Dbg3(800000, "Entering GetPresentDevices()");
            List<PropertyItemList> devices = new List<PropertyItemList>();
            foreach (DeviceNode node in DeviceManager.GetDevices())
            {
                devices.Add(ToProperties(node));
            }
            return devices;
        }

        /// <summary>
        /// The properties of one device, empty when it is not present.
        /// </summary>
        public PropertyItemList GetDeviceProperties(string pnpDeviceID)
        {
            LogOut.Dbg3(800000, "Entering GetDeviceProperties()");
            foreach (DeviceNode node in DeviceManager.GetDevices())
            {
                if (string.Equals(node.InstanceID, pnpDeviceID, System.StringComparison.OrdinalIgnoreCase))
                {
                    return ToProperties(node);
                }
            }
            return new PropertyItemList();
        }

        /// <summary>
        /// Enables or disables the device; false when the device manager does not know it.
        /// </summary>
        public bool SetDeviceEnabled(string pnpDeviceID, bool enabled)
        {
            LogOut.Dbg3(800000, "Entering SetDeviceEnabled()");
            return DeviceManager.SetEnabled(pnpDeviceID, enabled);
        }

        /// <summary>
        /// Flashes the device with the image; false when the image or the device is missing.
        /// </summary>
        public bool FlashFirmware(string pnpDeviceID, string imagePath)
        {
            LogOut.Dbg3(800000, "Entering FlashFirmware()");
            return DeviceManager.FlashFirmware(pnpDeviceID, imagePath);
        }

        /// <summary>
        /// A value of the system's information, such as SystemProductName or BIOSVersion.
        /// </summary>
        public string GetSystemInformationValue(string name)
        {
            LogOut.Dbg3(800000, "Entering GetSystemInformationValue()");
            return DeviceManager.GetSystemValue(name);
        }

        private static PropertyItemList ToProperties(DeviceNode node)
        {
            PropertyItemList properties = new PropertyItemList();
            properties.Add(new PropertyItem("PNPDeviceID", node.InstanceID, "string"));
            properties.Add(new PropertyItem("Parent", node.Parent ?? string.Empty, "string"));
            properties.Add(new PropertyItem("Name", node.Name, "string"));
            properties.Add(new PropertyItem("PNPClass", node.Class, "string"));
            properties.Add(new PropertyItem("Manufacturer", node.Manufacturer, "string"));
            properties.Add(new PropertyItem("Address", node.Address, "string"));
            properties.Add(new PropertyItem("Status", node.Status, "string"));
            properties.Add(new PropertyItem("Enabled", node.Enabled, "bool"));
            if (!string.IsNullOrEmpty(node.FirmwareVersion))
            {
                properties.Add(new PropertyItem("FirmwareVersion", node.FirmwareVersion, "string"));
            }
            return properties;
        }
    }
}
