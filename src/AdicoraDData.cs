/*
 * Supplies fixed lookup data for a second device type: a test for its top-level device ID, its
 * dependent device IDs, and the hub identifier table for each dock port. Every method builds new
 * lists from literals on each call and keeps no state, so callers can change the results without
 * affecting later calls.
 */
using System.Collections.Generic;
using IXVEVO.Vision.HW.Devices;

namespace IXVEVO.Vision.Dirctr.DNA
{
    public static class AdicoraDData
    {
        public static bool IsAdicoraD(IDeviceItem device)
        {
            // The ID must contain the substring and split on '&' into fewer than 3 parts, so
            // "USB\VID_03F0&PID_0A6B" passes and any "&MI_00" child fails. A null device or
            // DeviceID throws.
            return device.DeviceID.Contains("USB\\VID_03F0&PID_0A6B") && device.DeviceID.Split('&').Length < 3;
        }

        /// <summary>
        /// Returns 12 entries in the order added, each a separate DeviceConfiguration with only
        /// DependentDeviceID set.
        /// </summary>
        public static IList<Models.DNA.DeviceConfiguration> GetConfigList()
        {
            IList<Models.DNA.DeviceConfiguration> configItems = new List<Models.DNA.DeviceConfiguration>();
            Models.DNA.DeviceConfiguration deviceConfiguration = new Models.DNA.DeviceConfiguration();

            configItems.Clear();

            deviceConfiguration.DependentDeviceID = @"USB\VID_03F0&PID_096B";
            configItems.Add(deviceConfiguration);
            // Each entry gets its own instance; reusing one object would make every list slot
            // reference the same ID.
            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"USB\VID_03F0&PID_0E6B";
            configItems.Add(deviceConfiguration);
            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            // These children carry the PID that IsAdicoraD matches but contain more than one '&',
            // so IsAdicoraD returns false for them even though they are listed as dependents.
            deviceConfiguration.DependentDeviceID = @"USB\VID_03F0&PID_0A6B&MI_00";
            configItems.Add(deviceConfiguration);
            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"USB\VID_03F0&PID_0A6B&MI_01";
            configItems.Add(deviceConfiguration);
            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"USB\VID_03F0&PID_0A6B&MI_02";
            configItems.Add(deviceConfiguration);
            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"HID\VID_03F0&PID_0A6B&MI_02&COL01";
            configItems.Add(deviceConfiguration);
            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"HID\VID_03F0&PID_0A6B&MI_02&COL02";
            configItems.Add(deviceConfiguration);
            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"USB\VID_03F0&PID_0C6B";
            configItems.Add(deviceConfiguration);
            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"USB\VID_03F0&PID_0D6B";
            configItems.Add(deviceConfiguration);
            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            // The bare ID and its MI_00 child are listed as two separate entries.
            deviceConfiguration.DependentDeviceID = @"USB\VID_17E9&PID_601E";
            configItems.Add(deviceConfiguration);
            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"USB\VID_17E9&PID_601E&MI_00";
            configItems.Add(deviceConfiguration);
            deviceConfiguration = new Models.DNA.DeviceConfiguration();
            deviceConfiguration.DependentDeviceID = @"USB\VID_0BDA&PID_8153";
            configItems.Add(deviceConfiguration);

            return configItems;
        }
        /// <summary>
        /// Returns the same seven port names and hub strings, in the same order, as
        /// AdicoraAData.DockPortIDs; the two are separate literals, so editing one does not change
        /// the other.
        /// </summary>
        public static IList<HW.Devices.Dock.PortItem> DockPortIDs()
        {
            IList<HW.Devices.Dock.PortItem> portIDs = new List<HW.Devices.Dock.PortItem>();
            HW.Devices.Dock.PortItem portItem = new HW.Devices.Dock.PortItem();

            portItem.Name = "Hubs";
            // Splitting on commas gives eight identifiers in the order written, starting with
            // "OOT_HUB30".
            portItem.HubIDs = HW.SetupDI.Formatting.ConvertStringArrayToIList("OOT_HUB30,PID_0C6B,PID_0D6B,PID_0E6B,PID_096B,PID_086B,PID_066B,PID_076B".Split(','));
            portIDs.Add(portItem);

            portItem = new HW.Devices.Dock.PortItem();
            portItem.Name = "BackTopA";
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
            // FrontC gets two strings, "0C6B:1:1" and "066B:1:1"; their colon-separated parts are
            // not parsed here.
            portItem.HubIDs = HW.SetupDI.Formatting.ConvertStringArrayToIList("0C6B:1:1,066B:1:1".Split(','));
            portIDs.Add(portItem);

            portItem = new HW.Devices.Dock.PortItem();
            portItem.Name = "Ethernet";
            // With no comma, Split still returns one element, so Ethernet holds one identifier.
            portItem.HubIDs = HW.SetupDI.Formatting.ConvertStringArrayToIList("HUB30:3:3".Split(','));
            portIDs.Add(portItem);

            return portIDs;
        }
    }
}
