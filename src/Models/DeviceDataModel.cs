using System.Collections.Generic;

namespace IXVEVO.Vision.Models
{
    /// <summary>
    /// A device as the UI renders it and `run` writes it to files.
    /// </summary>
    public class DeviceDataModel
    {
        /// <summary>
        /// The device type.
        /// </summary>
        public string DeviceType { get; set; }

        /// <summary>
        /// The device's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The device ID.
        /// </summary>
        public string DeviceID { get; set; }

        /// <summary>
        /// The instance ID.
        /// </summary>
        public string DeviceInstanceID { get; set; }

        /// <summary>
        /// The dock port, empty for none.
        /// </summary>
        public string PortID { get; set; }

        /// <summary>
        /// The properties as text by name.
        /// </summary>
        public IDictionary<string, string> DeviceProperties { get; set; } = new Dictionary<string, string>();
    }
}
