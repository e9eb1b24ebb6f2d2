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
        string DeviceID { get; }

        string DeviceInstanceID { get; set; }

        /// <summary>
        /// The full instance path, DeviceID and DeviceInstanceID joined by '\'.
        /// </summary>
        string PNPDeviceID { get; }

        string Name { get; }

        string Type { get; }

        string PortID { get; set; }

        /// <summary>
        /// List index of the dock hub the device hangs from as text, "-1" for none and empty before
        /// it is looked up.
        /// </summary>
        string ParentHubIndex { get; set; }

        string ConnectionPort { get; set; }

        string UsbPath { get; }

        /// <summary>
        /// Full IDs of the ancestors, root first and nearest parent last.
        /// </summary>
        string[] ParentIDList { get; }

        string[] SubDeviceIdCollection { get; }

        IList<PortItem> PortList { get; }

        int FindIndexOfPortByName(string portName);

        void SendResultOut(LogItem resultItem);

        bool RunAction(string actionName, params string[] parameters);
    }

    /// <summary>
    /// A list of devices with the finds that the scan uses; the finds ignore case and give -1 for
    /// none.
    /// </summary>
    public interface IDeviceList : IEnumerable<IListDevice>
    {
        int Count { get; }

        IListDevice this[int index] { get; }

        void Add(IListDevice device);

        void Clear();

        int FindIndexByDeviceInstanceID(string deviceInstanceID);

        int FindFirstIndexByDeviceID(string deviceID);

        int FindFirstIndexByFullDeviceID(string pnpDeviceID);
    }
}
