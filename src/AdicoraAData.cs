/*
 * Supplies fixed lookup data for one device type: a test that picks its top-level device ID, the
 * list of device IDs treated as its dependents, and a table of hub identifiers for each named dock
 * port. All three methods keep no state and build new lists from string literals on every call, so
 * a caller can change a returned list without affecting later calls, and no call order is needed.
 */
using System.Collections.Generic;
using IXVEVO.Vision.HW.Devices;

namespace IXVEVO.Vision.Dirctr.DNA
{
    public static class AdicoraAData
    {
        public static bool IsAdicoraA(IDeviceItem device)
        {
            // True only when the ID contains the exact, case-sensitive substring and splits on '&'
            // into fewer than 3 parts. For example "USB\VID_03F0&PID_046B" gives 2 parts and
            // passes, while "USB\VID_03F0&PID_046B&MI_00" gives 3 and fails, so the device's
            // interface children are rejected. A null device or DeviceID throws
            // NullReferenceException.
            return device.DeviceID.Contains("USB\\VID_03F0&PID_046B") && device.DeviceID.Split('&').Length < 3;
        }

        /// <summary>
        /// Builds 17 entries in a fixed order, each with only DependentDeviceID assigned; every
        /// other property keeps its default.
        /// </summary>
        public static IList<Models.DNA.DeviceConfiguration> GetConfigList()
        {
            IList<Models.DNA.DeviceConfiguration> configItems = new List<Models.DNA.DeviceConfiguration>();
            Models.DNA.DeviceConfiguration deviceConfiguration = new Models.DNA.DeviceConfiguration();

            configItems.Clear();

            deviceConfiguration.DependentDeviceID = @"USB\VID_03F0&PID_036B";
            configItems.Add(deviceConfiguration);

            // A new object is created before each Add because the list stores references;
            // reassigning the property on one shared object would leave every entry holding the
            // last ID.
            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"USB\VID_03F0&PID_056B";
            configItems.Add(deviceConfiguration);

            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"USB\VID_03F0&PID_056B&MI_00";
            configItems.Add(deviceConfiguration);

            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"USB\VID_03F0&PID_056B&MI_03";
            configItems.Add(deviceConfiguration);

            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"HID\VID_03F0&PID_056B&MI_03&COL01";
            configItems.Add(deviceConfiguration);

            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"HID\VID_03F0&PID_056B&MI_03&COL02";
            configItems.Add(deviceConfiguration);

            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"HID\VID_03F0&PID_056B&MI_03&COL03";
            configItems.Add(deviceConfiguration);

            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"HID\VID_03F0&PID_056B&MI_03&COL04";
            configItems.Add(deviceConfiguration);

            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"USB\VID_03F0&PID_086B";
            configItems.Add(deviceConfiguration);

            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            // These IDs carry the same PID that IsAdicoraA matches but have more than one '&', so
            // IsAdicoraA rejects them while they are still listed here as dependents.
            deviceConfiguration.DependentDeviceID = @"USB\VID_03F0&PID_046B&MI_00";
            configItems.Add(deviceConfiguration);

            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"USB\VID_03F0&PID_046B&MI_01";
            configItems.Add(deviceConfiguration);

            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"USB\VID_03F0&PID_046B&MI_02";
            configItems.Add(deviceConfiguration);

            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"HID\VID_03F0&PID_046B&MI_02&COL01";
            configItems.Add(deviceConfiguration);

            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"HID\VID_03F0&PID_046B&MI_02&COL02";
            configItems.Add(deviceConfiguration);

            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"USB\VID_03F0&PID_066B";
            configItems.Add(deviceConfiguration);

            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"USB\VID_03F0&PID_076B";
            configItems.Add(deviceConfiguration);

            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"USB\VID_0BDA&PID_8153";
            configItems.Add(deviceConfiguration);

            return configItems;
        }

        /// <summary>
        /// Returns seven PortItems in fixed order: Hubs first, then six named ports that each hold
        /// one to three colon-separated strings.
        /// </summary>
        public static IList<HW.Devices.Dock.PortItem> DockPortIDs()
        {
            IList<HW.Devices.Dock.PortItem> portIDs = new List<HW.Devices.Dock.PortItem>();
            HW.Devices.Dock.PortItem portItem = new HW.Devices.Dock.PortItem();

            portItem.Name = "Hubs";
            // The literal is split on commas before conversion, so the written order is the order
            // handed to ConvertStringArrayToIList: eight identifiers, starting with "OOT_HUB30"
            // and then "PID_0C6B". A value cannot contain a comma, because Split would cut it in
            // two.
            portItem.HubIDs = HW.SetupDI.Formatting.ConvertStringArrayToIList("OOT_HUB30,PID_0C6B,PID_0D6B,PID_0E6B,PID_096B,PID_086B,PID_066B,PID_076B".Split(','));
            portIDs.Add(portItem);

            portItem = new HW.Devices.Dock.PortItem();
            portItem.Name = "BackTopA";
            // Split yields "0E6B:4:4", "0D6B:4:4" and "076B:4:4", which are kept as whole strings
            // and are not parsed in this method.
            portItem.HubIDs = HW.SetupDI.Formatting.ConvertStringArrayToIList("0E6B:4:4,0D6B:4:4,076B:4:4".Split(','));
            portIDs.Add(portItem);

            portItem = new HW.Devices.Dock.PortItem();
            portItem.Name = "BackBottomA";
            portItem.HubIDs = HW.SetupDI.Formatting.ConvertStringArrayToIList("0E6B:3:3,086B:3:3".Split(','));
            portIDs.Add(portItem);

            portItem = new HW.Devices.Dock.PortItem();
            portItem.Name = "SideBackA";
            portItem.HubIDs = HW.SetupDI.Formatting.ConvertStringArrayToIList("0E6B:2:2,086B:2:2".Split(','));
            portIDs.Add(portItem);

            portItem = new HW.Devices.Dock.PortItem();
            portItem.Name = "SideFrontA";
            portItem.HubIDs = HW.SetupDI.Formatting.ConvertStringArrayToIList("0E6B:1:1,086B:1:1".Split(','));
            portIDs.Add(portItem);

            portItem = new HW.Devices.Dock.PortItem();
            portItem.Name = "FrontC";
            portItem.HubIDs = HW.SetupDI.Formatting.ConvertStringArrayToIList("0C6B:1:1,066B:1:1".Split(','));
            portIDs.Add(portItem);

            portItem = new HW.Devices.Dock.PortItem();
            portItem.Name = "Ethernet";
            // A string with no comma still splits into a one-element array, so Ethernet holds a
            // single identifier.
            portItem.HubIDs = HW.SetupDI.Formatting.ConvertStringArrayToIList("HUB30:3:3".Split(','));
            portIDs.Add(portItem);

            return portIDs;
        }
    }
}
