using IXVEVO.Vision.HW;
using IXVEVO.Vision.Models.DNA;
using IXVEVO.Vision.Utils.Logging;

namespace IXVEVO.Vision.Dirctr.DNA
{
    /// <summary>
    /// The control surface that the desktop front end uses to start scans and pass requests to the
    /// director.
    /// </summary>
    public interface IDirector
    {
        /// <summary>
        /// an optional property for sending log events
        /// </summary>
        LoggerEventSvc LogEventSender { get; set; }

        /// <summary>
        /// If set to true all consitions for Admin and UI prescence will be bypased
        /// </summary>
        bool RunningFromWindowsFormUI { get; set; }

        /// <summary>
        /// A List of Devices
        /// </summary>
        IDeviceList DeviceList { get; }

        /// <summary>
        /// Sends the version of application signalr telemetry message
        /// </summary>
        void SendApplicationVersion();

        /// <summary>
        /// start a run of the API.
        /// </summary>
        void Initialize(bool allDevices = false);

        /// <summary>
        /// used for input request from Windows form 
        /// </summary>
        void ActionRequest(JsonRequest inComingJsonRequest);

        /// <summary>
        /// Checks if the app is running as an admin
        /// </summary>
        bool RunningAsAdmin();
    }
}
