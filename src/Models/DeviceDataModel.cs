using System.Collections.Generic;

namespace IXVEVO.Vision.Models
{
    /// <summary>
    /// A device as the UI renders it and `run` writes it to files.
    /// </summary>
    public class DeviceDataModel
    {
        public string DeviceType { get; set; }

        public string Name { get; set; }

        public string DeviceID { get; set; }

        public string DeviceInstanceID { get; set; }

        public string PortID { get; set; }

        public IDictionary<string, string> DeviceProperties { get; set; } = new Dictionary<string, string>();
    }
}
