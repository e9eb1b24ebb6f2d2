/*
 * Supplies fixed hardware data as stateless static members: a test that a device passes IsHook, a
 * list of dependent device IDs wrapped in DeviceConfiguration objects, and a table that maps named
 * dock ports to hub identifier strings. Each list call builds fresh objects, so a caller that
 * changes a returned list does not affect later calls.
 */
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.HW.Devices.Dock;
using IXVEVO.Vision.HW.SetupDI;
using IXVEVO.Vision.Models.DNA;
using System.Collections.Generic;

namespace IXVEVO.Vision.Dirctr.DNA
{
    public static class HookData
    {
        /// <summary>
        /// True only when DeviceID contains the exact, case-sensitive substring and has fewer than
        /// three '&amp;'-separated parts. "USB\VID_03F0&amp;PID_0667\X" splits into 2 and passes,
        /// while "USB\VID_03F0&amp;PID_0667&amp;MI_00" splits into 3 and is rejected.
        /// </summary>
        public static bool IsHook(IDeviceItem device)
        {
            //don't include USB interfaces 
            return ((device.DeviceID.Contains("USB\\VID_03F0&PID_0667")) && device.DeviceID.Split('&').Length < 3);
        }

        /// <summary>
        /// Builds 26 DeviceConfiguration entries, each with only DependentDeviceID set, in the
        /// fixed order of the Add calls below.
        /// </summary>
        public static IList<DeviceConfiguration> GetConfigList()
        {
            List<DeviceConfiguration> configItems = new List<DeviceConfiguration>();
            // A new DeviceConfiguration is created before every Add because the list stores
            // references; reusing one object would leave every entry showing the last ID assigned.
            DeviceConfiguration ConfigItem = new DeviceConfiguration();
            configItems.Clear();

            ConfigItem.DependentDeviceID = "USB\\VID_2109&PID_0820";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "PCI\\VEN_8086&DEV_15EF&SUBSYS_0467103C&REV_06";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "USB\\VID_0424&PID_5807";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "HID\\VID_03F0&PID_0567&MI_03&COL05";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "HID\\VID_03F0&PID_0667&MI_01";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            // This single entry holds ten PCI IDs joined by '|' in one string. The list does not
            // split them, so any matching against it depends on how the consumer treats the
            // separator.
            ConfigItem.DependentDeviceID = "PCI\\VEN_8086&DEV_1575&SUBSYS_00008086&REV_02|PCI\\VEN_8086&DEV_1577&SUBSYS_00008086&REV_02|PCI\\VEN_8086&DEV_15BF&SUBSYS_00008086&REV_02|PCI\\VEN_8086&DEV_15D2&SUBSYS_00008086&REV_02|PCI\\VEN_8086&DEV_15D9&SUBSYS_00008086&REV_02|PCI\\VEN_8086&DEV_15DC&SUBSYS_00008086&REV_02|PCI\\VEN_8086&DEV_15DD&SUBSYS_00008086&REV_02|PCI\\VEN_8086&DEV_15DE&SUBSYS_00008086&REV_02|PCI\\VEN_8086&DEV_15E8&SUBSYS_00008086&REV_02|PCI\\VEN_8086&DEV_15EB&SUBSYS_00008086&REV_02";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "USB\\VID_0424&PID_2807";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "USB\\VID_0BDA&PID_8153";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "HID\\VID_03F0&PID_0567&MI_03&COL01";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "HID\\VID_03F0&PID_0567&MI_03&COL03";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "USB\\VID_03F0&PID_0567";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "HID\\VID_03F0&PID_0567&MI_03&COL04";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "HID\\VID_03F0&PID_0567&MI_03&COL02";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            // The base USB ID for PID_0567 and its MI_00 and MI_03 interface IDs appear as
            // separate entries, as they do for PID_0269.
            ConfigItem.DependentDeviceID = "USB\\VID_03F0&PID_0567&MI_00";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "USB\\VID_03F0&PID_0567&MI_03";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "USB\\VID_03F0&PID_0269&MI_00";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "HID\\VID_03F0&PID_0269&MI_03&COL04";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "HID\\VID_03F0&PID_0269&MI_03&COL01";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "HID\\VID_03F0&PID_0269&MI_03&COL03";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "USB\\VID_03F0&PID_0269&MI_03";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "USB\\VID_03F0&PID_0269";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "HID\\VID_03F0&PID_0269&MI_03&COL02";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "USB\\VID_2109&PID_2820";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "USB\\VID_2109&PID_8888";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "PCI\\VEN_8086&DEV_15EC&SUBSYS_0467103C&REV_06";
            configItems.Add(ConfigItem);

            ConfigItem = new DeviceConfiguration();
            ConfigItem.DependentDeviceID = "USB\\VID_03F0&PID_0667&MI_00";
            configItems.Add(ConfigItem);

            return configItems;
        }

        /// <summary>
        /// Builds eight PortItem entries. Each HubIDs value is a comma-separated literal that is
        /// split into an array and converted to a list, so "2807:1:1,5807:1:1" becomes two entries
        /// while "0820:3:3" becomes one.
        /// </summary>
        public static IList<PortItem> DockPortIDs()
        {
            List<PortItem> portIDs = new List<PortItem>();
            // As in GetConfigList, a fresh PortItem is created before each Add so that entries do
            // not share one object.
            PortItem item = new PortItem();

            item.Name = "Hubs";
            // The "Hubs" entry holds five plain identifiers, unlike the colon-separated entries of
            // the named ports.
            item.HubIDs = Formatting.ConvertStringArrayToIList("OOT_HUB30,PID_0820,PID_2820,PID_2807,PID_5807".Split(','));
            portIDs.Add(item);

            item = new PortItem();
            item.Name = "BackLeftA";
            item.HubIDs = Formatting.ConvertStringArrayToIList("2807:1:1,5807:1:1".Split(','));
            portIDs.Add(item);

            item = new PortItem();
            item.Name = "BackRightA";
            item.HubIDs = Formatting.ConvertStringArrayToIList("2807:2:2,5807:2:2".Split(','));
            portIDs.Add(item);

            item = new PortItem();
            item.Name = "FrontC";
            item.HubIDs = Formatting.ConvertStringArrayToIList("2820:1:1,0820:1:1".Split(','));
            portIDs.Add(item);

            item = new PortItem();
            item.Name = "BackLeftC";
            item.HubIDs = Formatting.ConvertStringArrayToIList("2820:4:4,0820:4:4".Split(','));
            portIDs.Add(item);

            item = new PortItem();
            item.Name = "BackRightC";
            item.HubIDs = Formatting.ConvertStringArrayToIList("HUB30: 4:4".Split(','));
            portIDs.Add(item);

            item = new PortItem();
            item.Name = "Side";
            item.HubIDs = Formatting.ConvertStringArrayToIList("2820:2:2,0820:2:2".Split(','));
            portIDs.Add(item);

            item = new PortItem();
            item.Name = "Ethernet";
            item.HubIDs = Formatting.ConvertStringArrayToIList("0820:3:3".Split(','));
            portIDs.Add(item);

            // Entry order follows the Add calls, so a consumer that reads by index sees Hubs first
            // and Ethernet last.
            return portIDs;
        }
    }
}
