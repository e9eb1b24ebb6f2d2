using System.Collections.Generic;
using IXVEVO.Vision.HW.Devices.Dock;
using IXVEVO.Vision.Utils.Logging;

namespace IXVEVO.Vision.HW
{
    /// <summary>
    /// A device as a device list holds it, with the members that port mapping reads and sets.
    /// </summary>
    public interface IListDevice
    {
        /// <summary>
        /// The device ID, such as "USB\VID_2109&amp;PID_0820".
        /// </summary>
        string DeviceID { get; }

        /// <summary>
        /// The rest of the instance path after the device ID.
        /// </summary>
        string DeviceInstanceID { get; set; }

        /// <summary>
        /// The full instance path, DeviceID and DeviceInstanceID joined by '\'.
        /// </summary>
        string PNPDeviceID { get; }

        /// <summary>
        /// The device manager's name of the device.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The device type the director sorts by, such as "Dock" or "HIDMouse".
        /// </summary>
        string Type { get; }

        /// <summary>
        /// The dock port the device is in, empty for none.
        /// </summary>
        string PortID { get; set; }

        /// <summary>
        /// List index of the dock hub the device hangs from as text, "-1" for none and empty before
        /// it is looked up.
        /// </summary>
        string ParentHubIndex { get; set; }

        /// <summary>
        /// The connection ID ("hub:n:n") that port mapping built for the device.
        /// </summary>
        string ConnectionPort { get; set; }

        /// <summary>
        /// The addresses from the root to the device, joined by ':'.
        /// </summary>
        string UsbPath { get; }

        /// <summary>
        /// Full IDs of the ancestors, root first and nearest parent last.
        /// </summary>
        string[] ParentIDList { get; }

        /// <summary>
        /// The sub-device IDs of a dock's configuration that the scan found, empty where none was found.
        /// </summary>
        string[] SubDeviceIdCollection { get; }

        /// <summary>
        /// The ports of a dock.
        /// </summary>
        IList<PortItem> PortList { get; }

        /// <summary>
        /// Index of the port with that name in PortList, -1 for none.
        /// </summary>
        int FindIndexOfPortByName(string portName);

        /// <summary>
        /// Raises Result with the device as the UI renders it.
        /// </summary>
        void SendResultOut(LogItem resultItem);

        /// <summary>
        /// Runs the named action with its parameters; false when it fails.
        /// </summary>
        bool RunAction(string actionName, params string[] parameters);
    }

    /// <summary>
    /// A list of devices with the finds that the scan uses; the finds ignore case and give -1 for
    /// none.
    /// </summary>
    public interface IDeviceList : IEnumerable<IListDevice>
    {
        /// <summary>
        /// Number of devices.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// The device at index.
        /// </summary>
        IListDevice this[int index] { get; }

        /// <summary>
        /// Adds a device at the end.
        /// </summary>
        void Add(IListDevice device);

        /// <summary>
        /// Removes every device.
        /// </summary>
        void Clear();

        /// <summary>
        /// Index of the device with that instance ID.
        /// </summary>
        int FindIndexByDeviceInstanceID(string deviceInstanceID);

        /// <summary>
        /// Index of the first device with that device ID.
        /// </summary>
        int FindFirstIndexByDeviceID(string deviceID);

        /// <summary>
        /// Index of the first device with that full instance path.
        /// </summary>
        int FindFirstIndexByFullDeviceID(string pnpDeviceID);
    }
}
