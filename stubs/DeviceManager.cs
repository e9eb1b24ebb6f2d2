// Stand-in for the Windows device manager (SetupAPI and CfgMgr32), WMI's Win32_PnPEntity and the
// BIOS information: it holds the machine's device tree in a JSON file, whose path the variable
// VALNOREN_DEVICE_TREE or the DeviceTree setting gives, and writes enabling, disabling and
// firmware flashes back to it.
using System;
using System.Collections.Generic;
using System.IO;
using IXVEVO.Vision.Utils.MgrCnfg;
using Newtonsoft.Json;

namespace WindowsStandIn
{
    /// <summary>
    /// One device node as the device manager and WMI report it.
    /// </summary>
    public class DeviceNode
    {
        public string InstanceID { get; set; }
        public string Parent { get; set; }
        public string Class { get; set; }
        public string Name { get; set; }
        public string Manufacturer { get; set; }
        public string Address { get; set; }
        public string Status { get; set; }
        public bool Enabled { get; set; }
        public string FirmwareVersion { get; set; }
    }

    /// <summary>
    /// The machine file: system values and device nodes.
    /// </summary>
    public class MachineTree
    {
        [JsonProperty("_comment")]
        public string Comment { get; set; }
        public Dictionary<string, string> System { get; set; } = new Dictionary<string, string>();
        public List<DeviceNode> Devices { get; set; } = new List<DeviceNode>();
    }

    /// <summary>
    /// The device manager of the stand-in machine.
    /// </summary>
    public static class DeviceManager
    {
        private static readonly object fileLock = new object();

        /// <summary>
        /// Every present device; a disabled one reports Status "Error", as WMI does.
        /// </summary>
        public static IList<DeviceNode> GetDevices()
        {
            List<DeviceNode> devices = new List<DeviceNode>();
            foreach (DeviceNode node in Load().Devices)
            {
                if (!node.Enabled)
                {
                    node.Status = "Error";
                }
                devices.Add(node);
            }
            return devices;
        }

        public static string GetSystemValue(string name)
        {
            string value;
            return Load().System.TryGetValue(name, out value) ? value : string.Empty;
        }

        public static bool SetEnabled(string instanceID, bool enabled)
        {
            return Change(instanceID, node => node.Enabled = enabled);
        }

        /// <summary>
        /// Writes the image to the device: the device then reports the image's "Version=" line as
        /// its firmware version. False when the image or the device is missing.
        /// </summary>
        public static bool FlashFirmware(string instanceID, string imagePath)
        {
            if (!File.Exists(imagePath))
            {
                return false;
            }
            string version = null;
            foreach (string line in File.ReadAllLines(imagePath))
            {
                if (line.StartsWith("Version="))
                {
                    version = line.Substring("Version=".Length).Trim();
                }
            }
            return version != null && Change(instanceID, node => node.FirmwareVersion = version);
        }

        private static bool Change(string instanceID, Action<DeviceNode> change)
        {
            lock (fileLock)
            {
                MachineTree tree = Load();
                DeviceNode node = tree.Devices.Find(d => string.Equals(d.InstanceID, instanceID, StringComparison.OrdinalIgnoreCase));
                if (node == null)
                {
                    return false;
                }
                change(node);
                File.WriteAllText(TreeFile(), JsonConvert.SerializeObject(tree, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
                return true;
            }
        }

        private static MachineTree Load()
        {
            lock (fileLock)
            {
                return JsonConvert.DeserializeObject<MachineTree>(File.ReadAllText(TreeFile()));
            }
        }

        private static string TreeFile()
        {
            string file = Environment.GetEnvironmentVariable("VALNOREN_DEVICE_TREE");
            if (string.IsNullOrEmpty(file))
            {
                file = ConfigManager.GetAppSettings("DeviceTree");
            }
            return Path.Combine(AppContext.BaseDirectory, file);
        }
    }
}
