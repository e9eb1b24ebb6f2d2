using System;
using System.Collections.Generic;
using IXVEVO.Vision.Dirctr.DNA;
using IXVEVO.Vision.HW.Cntrl;
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.HW.Devices.Dock;
using IXVEVO.Vision.HW.PCim;
using IXVEVO.Vision.HW.SetupDI;
using IXVEVO.Vision.Utils.Logging;

namespace IXVEVO.Vision.HW.Detect
{
    /// <summary>
    /// Finds the machine's devices and gives each the type the director sorts by.
    /// </summary>
    public interface IDetectionProvider
    {
        /// <summary>
        /// Raises the scan's progress and notifications.
        /// </summary>
        LoggerEventSvc EventSender { get; }

        /// <summary>
        /// Scans the present devices and types them; progress runs from the offset over the range.
        /// </summary>
        IDeviceList ScanDevicesAndAssignTypes(double percentageOffset, double updateRange);

        /// <summary>
        /// Takes the current properties of each device of the list.
        /// </summary>
        IDeviceList UpdateCIMDataFromPNPEntity(IDeviceList inComingList);

        /// <summary>
        /// The USB path of a device of the list.
        /// </summary>
        string GetUSBAddressPath(IDeviceItem inComing, IDeviceList inComingList);
    }

    /// <summary>
    /// Scans the device manager.
    /// </summary>
    public class DetectionProvider : IDetectionProvider
    {
        /// <summary>
        /// Device type of each Windows class; USB devices and docks follow the rules of AssignType.
        /// </summary>
        private static readonly Dictionary<string, string> TypesByClass = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Computer", "Computer" },
            { "Monitor", "Monitor" },
            { "Display", "DisplayAdapter" },
            { "Keyboard", "HIDKeyboard" },
            { "Mouse", "HIDMouse" },
            { "DiskDrive", "MassStorageSata" },
            { "SCSIAdapter", "MassStorageSCSI" },
            { "Net", "NIC" },
            { "Battery", "Battery" },
            { "Bluetooth", "BluetoothController" },
            { "Camera", "Camera" },
            { "Image", "Camera" },
            { "MEDIA", "Audio" },
            { "Processor", "Processor" },
            { "System", "System" }
        };

        private ILogger LogOut = new LoggerEngine("IXVEVO.Vision.HW.Detect.DetectionProvider");
        private DeviceController controller = new DeviceController();

        /// <inheritdoc/>
        public LoggerEventSvc EventSender
        {
            get { return LogOut.EventSender; }
        }

        /// <summary>
        /// Makes every present device an item, a DockItem for a supported dock, with its IDs,
        /// ancestors, properties and type; progress runs from the offset over the range.
        /// </summary>
        public IDeviceList ScanDevicesAndAssignTypes(double percentageOffset, double updateRange)
        {
            LogOut.Dbg3(800000, "Entering ScanDevicesAndAssignTypes()");
            LogOut.Notify(700000, "Scanning the devices.");
            IDeviceList scanList = new DeviceList();
            IList<PropertyItemList> devices = controller.GetPresentDevices();
            Dictionary<string, string> parents = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (PropertyItemList properties in devices)
            {
                parents[(string)properties.GetValueByName("PNPDeviceID")] = (string)properties.GetValueByName("Parent");
            }

            int cnt = 0;
            foreach (PropertyItemList properties in devices)
            {
                cnt++;
                DeviceItem device = new DeviceItem();
                device.PNPDeviceID = (string)properties.GetValueByName("PNPDeviceID");
                device.DeviceID = Formatting.CollectOnlyDeviceID(device.PNPDeviceID);
                device.DeviceInstanceID = device.PNPDeviceID.Length > device.DeviceID.Length ? device.PNPDeviceID.Substring(device.DeviceID.Length + 1) : string.Empty;
                device.Name = (string)properties.GetValueByName("Name");
                device.PNPClass = (string)properties.GetValueByName("PNPClass");
                device.ParentIDList = GetAncestors(device.PNPDeviceID, parents);
                foreach (PropertyItem property in properties)
                {
                    device.DeviceProperties.UpdateOrAdd(property);
                }
                device.Type = AssignType(device);
                scanList.Add(device.Type == "Dock" ? new DockItem(device) : device);
                LogOut.SetUpdatePercentage(cnt, devices.Count, updateRange, percentageOffset);
            }

            LogOut.Notify(700000, string.Format("{0} devices found.", scanList.Count));
            return scanList;
        }

        /// <summary>
        /// Takes the device manager's current properties for each device of the list.
        /// </summary>
        public IDeviceList UpdateCIMDataFromPNPEntity(IDeviceList inComingList)
        {
            LogOut.Dbg3(800000, "Entering UpdateCIMDataFromPNPEntity()");
            Dictionary<string, PropertyItemList> present = new Dictionary<string, PropertyItemList>(StringComparer.OrdinalIgnoreCase);
            foreach (PropertyItemList properties in controller.GetPresentDevices())
            {
                present[(string)properties.GetValueByName("PNPDeviceID")] = properties;
            }
            foreach (IDeviceItem device in inComingList)
            {
                PropertyItemList properties;
                if (present.TryGetValue(device.PNPDeviceID, out properties))
                {
                    foreach (PropertyItem property in properties)
                    {
                        device.DeviceProperties.UpdateOrAdd(property);
                    }
                }
            }
            return inComingList;
        }

        /// <summary>
        /// The Address of each ancestor in the list, root first, then the device's own, joined by
        /// ':'.
        /// </summary>
        public string GetUSBAddressPath(IDeviceItem inComing, IDeviceList inComingList)
        {
            LogOut.Dbg3(800000, "Entering GetUSBAddressPath()");
            List<string> addresses = new List<string>();
            foreach (string parentID in inComing.ParentIDList)
            {
                int index = inComingList.FindFirstIndexByFullDeviceID(parentID);
                if (index != -1)
                {
                    addresses.Add(Convert.ToString(((IDeviceItem)inComingList[index]).GetProperty("Address")));
                }
            }
            addresses.Add(Convert.ToString(inComing.GetProperty("Address")));
            return string.Join(":", addresses);
        }

        private static string[] GetAncestors(string pnpDeviceID, Dictionary<string, string> parents)
        {
            List<string> ancestors = new List<string>();
            string parent;
            while (parents.TryGetValue(pnpDeviceID, out parent) && !string.IsNullOrEmpty(parent))
            {
                ancestors.Insert(0, parent);
                pnpDeviceID = parent;
            }
            return ancestors.ToArray();
        }

        /// <summary>
        /// A supported dock is a Dock; a USB hub is a USBHub, a host controller a USBController and
        /// another USB device a USBPort; other classes follow TypesByClass, "All Type" when it has
        /// none.
        /// </summary>
        private static string AssignType(IDeviceItem device)
        {
            string type;
            if (DockData.GetDockCodeNameFromID(device.DeviceID) != string.Empty)
            {
                type = "Dock";
            }
            else if (string.Equals(device.PNPClass, "USB", StringComparison.OrdinalIgnoreCase))
            {
                if (device.Name.Contains("Hub"))
                {
                    type = "USBHub";
                }
                else if (device.Name.Contains("Host Controller"))
                {
                    type = "USBController";
                }
                else
                {
                    type = "USBPort";
                }
            }
            else if (!TypesByClass.TryGetValue(device.PNPClass ?? string.Empty, out type))
            {
                type = "All Type";
            }
            return type;
        }
    }
}
