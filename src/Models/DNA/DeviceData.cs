namespace IXVEVO.Vision.Models.DNA
{
    /// <summary>
    /// One sub-device a device's configuration expects; DependentDeviceID may list alternatives
    /// joined by '|'.
    /// </summary>
    public class DeviceConfiguration
    {
        /// <summary>
        /// The device ID.
        /// </summary>
        public string DeviceID { get; set; }

        /// <summary>
        /// The sub-device ID, or alternatives joined by '|'.
        /// </summary>
        public string DependentDeviceID { get; set; }
    }

    /// <summary>
    /// A named attribute of a device in DADiags, such as a dock port and its hub IDs.
    /// </summary>
    public class DeviceAttribute
    {
        /// <summary>
        /// The device ID.
        /// </summary>
        public string DeviceID { get; set; }

        /// <summary>
        /// The name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The value.
        /// </summary>
        public string Value { get; set; }
    }

    /// <summary>
    /// What DADiags knows of a device.
    /// </summary>
    public class DeviceBasicInfo
    {
        /// <summary>
        /// The device ID.
        /// </summary>
        public string DeviceID { get; set; }

        /// <summary>
        /// The name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The model.
        /// </summary>
        public string Model { get; set; }
    }
}
