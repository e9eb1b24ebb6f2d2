namespace IXVEVO.Vision.HW.Devices.Video
{
    /// <summary>
    /// A display adapter or monitor.
    /// </summary>
    public interface IVideoItem : IDeviceItem
    {
    }

    public class VideoItem : DeviceItem, IVideoItem
    {
        public VideoItem(DeviceItem source)
        {
            Copy(source);
        }
    }
}
