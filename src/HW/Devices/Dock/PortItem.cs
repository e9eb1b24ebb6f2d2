using System;
using System.Collections.Generic;
using IXVEVO.Vision.HW.SetupDI;
using IXVEVO.Vision.Models.DNA;

namespace IXVEVO.Vision.HW.Devices.Dock
{
    /// <summary>
    /// A port of the dock: its name and the connection IDs ("hub:n:n") that stand for it.
    /// </summary>
    public class PortItem
    {
        public PortItem()
        {
        }

        /// <summary>
        /// The port of a DADiags attribute: its name, and its value as comma-separated hub IDs.
        /// </summary>
        public PortItem(DeviceAttribute attribute)
        {
            Name = attribute.Name;
            HubIDs = Formatting.ConvertStringArrayToIList(attribute.Value.Split(','));
        }

        public string Name { get; set; } = string.Empty;

        public IList<string> HubIDs { get; set; } = new List<string>();

        public string ConnectedDevicePnpDeviceID { get; set; } = string.Empty;

        /// <summary>
        /// The port's name when its hub IDs hold id, else an empty string.
        /// </summary>
        public string IdInHubList(string id)
        {
            foreach (string hubID in HubIDs)
            {
                if (string.Equals(hubID, id, StringComparison.OrdinalIgnoreCase))
                {
                    return Name;
                }
            }
            return string.Empty;
        }

        public void AppendToHubList(string id)
        {
            HubIDs.Add(id);
        }
    }
}
