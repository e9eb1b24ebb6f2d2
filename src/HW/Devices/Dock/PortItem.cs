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
        /// <summary>
        /// A port without name or hub IDs.
        /// </summary>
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

        /// <summary>
        /// The port's name, such as "FrontC".
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// The connection IDs that stand for the port.
        /// </summary>
        public IList<string> HubIDs { get; set; } = new List<string>();

        /// <summary>
        /// The full instance path of the device in the port, empty for none.
        /// </summary>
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

        /// <summary>
        /// Adds a connection ID to the port.
        /// </summary>
        public void AppendToHubList(string id)
        {
            HubIDs.Add(id);
        }
    }
}
