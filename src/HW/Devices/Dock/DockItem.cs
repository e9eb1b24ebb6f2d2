using System;
using System.Collections.Generic;
using System.IO;
using IXVEVO.Vision.Dirctr.DNA;

namespace IXVEVO.Vision.HW.Devices.Dock
{
    /// <summary>
    /// A supported dock, with its ports and the configuration of sub-devices it expects.
    /// </summary>
    public interface IDockItem : IDeviceItem
    {
        /// <summary>
        /// The dock's code name, such as "Hook".
        /// </summary>
        string CodeName { get; set; }

        /// <summary>
        /// The devices against which GetDeviceProperties checks the sub-devices.
        /// </summary>
        IDeviceList ConfigCheckList { get; set; }

        /// <summary>
        /// The dock's ports.
        /// </summary>
        new IList<PortItem> PortList { get; set; }

        /// <summary>
        /// The sub-devices of the dock's configuration that the scan found.
        /// </summary>
        new string[] SubDeviceIdCollection { get; set; }

        /// <summary>
        /// Reads the dock again, checks its sub-devices and sends it out.
        /// </summary>
        void GetDeviceProperties();
    }

    /// <summary>
    /// The dock device.
    /// </summary>
    public class DockItem : DeviceItem, IDockItem
    {
        /// <summary>
        /// An empty dock.
        /// </summary>
        public DockItem()
        {
        }

        /// <summary>
        /// A dock with every field and property of source.
        /// </summary>
        public DockItem(DeviceItem source)
        {
            Copy(source);
        }

        /// <inheritdoc/>
        public string CodeName { get; set; } = string.Empty;

        /// <inheritdoc/>
        public IDeviceList ConfigCheckList { get; set; } = new DeviceList();

        /// <inheritdoc/>
        public override void Copy(IDeviceItem source)
        {
            base.Copy(source);
            IDockItem dock = source as IDockItem;
            if (dock != null)
            {
                CodeName = dock.CodeName;
                ConfigCheckList = dock.ConfigCheckList;
            }
        }

        /// <summary>
        /// Reads the dock again and checks that every sub-device of its configuration is in
        /// ConfigCheckList; Status names the missing ones.
        /// </summary>
        public override void GetDeviceProperties()
        {
            LogOut.Dbg3(800000, "Entering DockItem.GetDeviceProperties()");
            Refresh();
            List<string> missing = new List<string>();
            foreach (string subDeviceID in SubDeviceIdCollection)
            {
                if (subDeviceID != string.Empty && ConfigCheckList.FindFirstIndexByDeviceID(subDeviceID) == -1)
                {
                    missing.Add(subDeviceID);
                }
            }
            if (Status == "OK" && missing.Count > 0)
            {
                Status = "Missing sub-devices: " + string.Join(", ", missing);
            }
            SendResultOut(ResultItem);
        }

        /// <summary>
        /// Adds FlashFirmware [image file name in the package's storage folder].
        /// </summary>
        public override bool RunAction(string actionName, params string[] parameters)
        {
            if (actionName == "FlashFirmware")
            {
                return FlashFirmware(parameters[0]);
            }
            return base.RunAction(actionName, parameters);
        }

        /// <summary>
        /// Hands the image from the storage folder to the dock through its controller.
        /// </summary>
        public bool FlashFirmware(string imageName)
        {
            LogOut.Dbg3(800000, "Entering FlashFirmware()");
            string imagePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                DNAConstants.MANUFACTURER, DNAConstants.APP_NAME, DNAConstants.STORAGE, imageName);
            if (!CurrentController.FlashFirmware(PNPDeviceID, imagePath))
            {
                ResultItem = LogOut.Error(900000, string.Format("Flashing {0} with {1} failed.", Name, imagePath), null, null, ResultItem.PercentComplete);
                LogEventSender.OnError(new Utils.Logging.LoggerEventArgs(ResultItem));
                return false;
            }
            Refresh();
            ResultItem = LogOut.Notify(700000, string.Format("{0} flashed to firmware {1}.", Name, GetProperty("FirmwareVersion")), null, null, ResultItem.PercentComplete);
            LogEventSender.OnNotify(new Utils.Logging.LoggerEventArgs(ResultItem));
            return true;
        }
    }
}
