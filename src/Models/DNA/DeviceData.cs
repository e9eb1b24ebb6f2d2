namespace IXVEVO.Vision.Models.DNA
{
    /// <summary>
    /// One sub-device a device's configuration expects; DependentDeviceID may list alternatives
    /// joined by '|'.
    /// </summary>
    public class DeviceConfiguration
    {
        public string DeviceID { get; set; }

        public string DependentDeviceID { get; set; }
    }

    /// <summary>
    /// A named attribute of a device in DADiags, such as a dock port and its hub IDs.
    /// </summary>
    public class DeviceAttribute
    {
        public string DeviceID { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// What DADiags knows of a device.
    /// </summary>
    public class DeviceBasicInfo
    {
        public string DeviceID { get; set; }

        public string Name { get; set; }

        public string Model { get; set; }
    }
}
