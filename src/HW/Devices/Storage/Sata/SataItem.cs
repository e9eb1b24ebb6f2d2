namespace IXVEVO.Vision.HW.Devices.Storage.Sata
{
    /// <summary>
    /// A storage device.
    /// </summary>
    public interface ISataItem : IDeviceItem
    {
    }

    /// <summary>
    /// A storage device of the device list.
    /// </summary>
    public class SataItem : DeviceItem, ISataItem
    {
        /// <summary>
        /// A storage item with every field and property of source.
        /// </summary>
        public SataItem(DeviceItem source)
        {
            Copy(source);
        }
    }
}
