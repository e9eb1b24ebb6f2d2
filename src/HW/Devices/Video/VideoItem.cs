namespace IXVEVO.Vision.HW.Devices.Video
{
    /// <summary>
    /// A display adapter or monitor.
    /// </summary>
    public interface IVideoItem : IDeviceItem
    {
    }

    /// <summary>
    /// A display adapter or monitor of the device list.
    /// </summary>
    public class VideoItem : DeviceItem, IVideoItem
    {
        /// <summary>
        /// A video item with every field and property of source.
        /// </summary>
        public VideoItem(DeviceItem source)
        {
            Copy(source);
        }
    }
}
