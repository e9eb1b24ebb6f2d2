namespace IXVEVO.Vision.HW.Devices.Storage.Sata
{
    /// <summary>
    /// A storage device.
    /// </summary>
    public interface ISataItem : IDeviceItem
    {
    }

    public class SataItem : DeviceItem, ISataItem
    {
        public SataItem(DeviceItem source)
        {
            Copy(source);
        }
    }
}
