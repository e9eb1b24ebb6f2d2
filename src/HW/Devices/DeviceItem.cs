/*
 * Models one scanned device: its ID strings, its place on the USB tree and dock, and a property
 * list fed by a DeviceController. RunAction dispatches named actions to the methods below. The
 * read, health and notification paths call Refresh to merge the controller's current properties,
 * build a DeviceDataModel, and raise it through LogEventSender as a Result or Notify event.
 * ResultItem holds the last item written, and its PercentComplete is reused by each new one.
 * DockItem and the other subclasses build on Copy, RunAction and GetDeviceProperties.
 */
using System;
using System.Collections.Generic;
using IXVEVO.Vision.HW.Cntrl;
using IXVEVO.Vision.HW.Devices.Dock;
using IXVEVO.Vision.HW.PCim;
using IXVEVO.Vision.Models;
using IXVEVO.Vision.Utils.Logging;
using IXVEVO.Vision.Utils.MgrTran;
using Newtonsoft.Json;

namespace IXVEVO.Vision.HW.Devices
{
    /// <summary>
    /// A device of the scan: its IDs, its place on the USB tree and the dock, its properties, and
    /// the actions a solution or the command line runs on it.
    /// </summary>
    public class DeviceItem : IDeviceItem
    {
        /// <summary>
        /// Named from GetType().FullName in the constructor, so a subclass logs under its own type
        /// name.
        /// </summary>
        protected ILogger LogOut;

        /// <summary>
        /// A device with empty IDs, its own event sender and a controller.
        /// </summary>
        public DeviceItem()
        {
            LogOut = new LoggerEngine(GetType().FullName);
            LogEventSender = new LoggerEventSvc();
            CurrentController = new DeviceController();
            // Starts as an empty LogItem so that the first HealthStatus, SendNotification or
            // GetDeviceProperties call can read its PercentComplete before anything has been
            // written.
            ResultItem = new LogItem();
        }

        /// <inheritdoc/>
        public string DeviceID { get; set; } = string.Empty;

        /// <inheritdoc/>
        public string DeviceInstanceID { get; set; } = string.Empty;

        /// <inheritdoc/>
        public string PNPDeviceID { get; set; } = string.Empty;

        /// <inheritdoc/>
        public string Name { get; set; } = string.Empty;

        /// <inheritdoc/>
        public string Type { get; set; } = string.Empty;

        /// <inheritdoc/>
        public string PortID { get; set; } = string.Empty;

        /// <inheritdoc/>
        public string ParentHubIndex { get; set; } = string.Empty;

        /// <inheritdoc/>
        public string ConnectionPort { get; set; } = string.Empty;

        /// <inheritdoc/>
        public string UsbPath { get; set; } = string.Empty;

        /// <inheritdoc/>
        public string[] ParentIDList { get; set; } = new string[0];

        /// <inheritdoc/>
        public string[] SubDeviceIdCollection { get; set; } = new string[0];

        /// <inheritdoc/>
        public IList<PortItem> PortList { get; set; } = new List<PortItem>();

        /// <inheritdoc/>
        public string SubItemOf { get; set; } = string.Empty;

        /// <inheritdoc/>
        public string PNPClass { get; set; } = string.Empty;

        /// <inheritdoc/>
        public LoggerEventSvc LogEventSender { get; set; }

        /// <inheritdoc/>
        public PropertyItemList DeviceProperties { get; private set; } = new PropertyItemList();

        /// <inheritdoc/>
        public DeviceController CurrentController { get; private set; }

        /// <summary>
        /// The last item the device wrote.
        /// </summary>
        public LogItem ResultItem { get; set; }

        /// <inheritdoc/>
        public string Status
        {
            // Status is stored in DeviceProperties rather than in a field; when no Status property
            // exists, the getter gives an empty string.
            get { return Convert.ToString(GetProperty("Status")) ?? string.Empty; }
            set { SetProperty("Status", value, "string"); }
        }

        /// <inheritdoc/>
        public object GetProperty(string name)
        {
            return DeviceProperties.GetValueByName(name);
        }

        /// <inheritdoc/>
        public void SetProperty(string name, object value, string type)
        {
            // Names match ignoring case, so setting "status" replaces "Status". The old
            // PropertyItem is replaced, not changed in place.
            DeviceProperties.UpdateOrAdd(new PropertyItem(name, value, type));
        }

        /// <inheritdoc/>
        public int FindIndexOfPortByName(string portName)
        {
            // Unlike the list finds, this compares names exactly and with case; with ports FrontC
            // and RearA, "RearA" gives 1 and "reara" gives -1.
            int index = 0;
            while (index < PortList.Count && PortList[index].Name != portName)
            {
                index++;
            }
            return index < PortList.Count ? index : -1;
        }

        /// <inheritdoc/>
        public virtual void Copy(IDeviceItem source)
        {
            DeviceID = source.DeviceID;
            DeviceInstanceID = source.DeviceInstanceID;
            PNPDeviceID = source.PNPDeviceID;
            Name = source.Name;
            Type = source.Type;
            PortID = source.PortID;
            ParentHubIndex = source.ParentHubIndex;
            ConnectionPort = source.ConnectionPort;
            UsbPath = source.UsbPath;
            ParentIDList = source.ParentIDList;
            SubDeviceIdCollection = source.SubDeviceIdCollection;
            PortList = source.PortList;
            SubItemOf = source.SubItemOf;
            PNPClass = source.PNPClass;
            // A new list holding the same PropertyItem objects, so adding or replacing a property
            // on one device leaves the other's list alone. The logger, event sender, controller
            // and ResultItem are not taken from source.
            DeviceProperties = new PropertyItemList(source.DeviceProperties);
        }

        /// <summary>
        /// Raises Result with the device's model as JSON.
        /// </summary>
        public void SendResultOut(LogItem resultItem)
        {
            LogOut.Dbg3(800000, "Entering SendResultOut()");
            // A null message falls back to the device name. The payload is the data model as JSON
            // with the current properties.
            LogItem outItem = LogOut.Normal(Convert.ToInt32(resultItem.ReturnCode), resultItem.LogMessage ?? Name,
                JsonConvert.SerializeObject(ToDataModel()), typeof(IDeviceItem), resultItem.PercentComplete);
            LogEventSender.OnResult(new LoggerEventArgs(outItem));
        }

        /// <summary>
        /// Runs SetDeviceProperty [name, value], GetDeviceProperties, SendNotification [code,
        /// notification type, message ID, display data JSON] or HealthStatus; false when the action
        /// fails or is unknown.
        /// </summary>
        public virtual bool RunAction(string actionName, params string[] parameters)
        {
            LogOut.Dbg3(800000, "Entering RunAction()");
            switch (actionName)
            {
                case "SetDeviceProperty":
                    // Reads parameters[0] and [1] directly, so fewer than two parameters throws
                    // IndexOutOfRangeException instead of returning false.
                    return SetDeviceProperty(parameters[0], parameters[1]);
                case "GetDeviceProperties":
                    GetDeviceProperties();
                    return true;
                case "SendNotification":
                    SendNotification(parameters);
                    return true;
                case "HealthStatus":
                    HealthStatus();
                    return true;
                default:
                    // Action names match with case, so "healthstatus" ends up here.
                    LogOut.Warn(600000, string.Format("Action {0} is not known to device {1}.", actionName, PNPDeviceID));
                    return false;
            }
        }

        /// <summary>
        /// Reads the device's properties again from the device manager and sends the device out.
        /// </summary>
        public virtual void GetDeviceProperties()
        {
            LogOut.Dbg3(800000, "Entering GetDeviceProperties()");
            // Refresh comes first so that the JSON shows the controller's current values;
            // ResultItem is sent as it is and not replaced.
            Refresh();
            SendResultOut(ResultItem);
        }

        /// <summary>
        /// Takes the device's state from the device manager and notifies "healthcheck" with the
        /// device's model.
        /// </summary>
        public void HealthStatus()
        {
            LogOut.Dbg3(800000, "Entering HealthStatus()");
            Refresh();
            // Replacing ResultItem makes this notify item the source of PercentComplete for the
            // next call.
            ResultItem = LogOut.Notify(700000, "healthcheck", JsonConvert.SerializeObject(ToDataModel()), typeof(DeviceDataModel), ResultItem.PercentComplete);
            LogEventSender.OnNotify(new LoggerEventArgs(ResultItem));
        }

        /// <summary>
        /// Takes the device manager's current properties, when it knows the device.
        /// </summary>
        protected void Refresh()
        {
            // Properties the controller reports overwrite same-named ones. Properties it does not
            // report stay, so values set through SetProperty survive a refresh.
            foreach (PropertyItem property in CurrentController.GetDeviceProperties(PNPDeviceID))
            {
                DeviceProperties.UpdateOrAdd(property);
            }
        }

        private DeviceDataModel ToDataModel()
        {
            DeviceDataModel model = new DeviceDataModel
            {
                DeviceType = Type,
                Name = Name,
                DeviceID = DeviceID,
                DeviceInstanceID = DeviceInstanceID,
                PortID = PortID
            };
            foreach (PropertyItem property in DeviceProperties)
            {
                // Each value becomes text through Convert.ToString, so true becomes "True" and
                // null becomes an empty string.
                model.DeviceProperties[property.Name] = Convert.ToString(property.Value);
            }
            return model;
        }

        private bool SetDeviceProperty(string name, string value)
        {
            // Only "Enabled", matched with case, reaches the device; "enabled" is stored as a
            // plain string property without touching it.
            if (name == "Enabled")
            {
                // Accepts "true" or "false" in any case and throws FormatException for anything
                // else, such as "1".
                bool enabled = bool.Parse(value);
                if (!CurrentController.SetDeviceEnabled(PNPDeviceID, enabled))
                {
                    LogOut.Error(900000, string.Format("Device {0} could not be {1}.", PNPDeviceID, enabled ? "enabled" : "disabled"));
                    return false;
                }
                // Recorded only after the controller succeeds, and stored as a bool rather than
                // the incoming text.
                SetProperty(name, enabled, "bool");
            }
            else
            {
                SetProperty(name, value, "string");
            }
            return true;
        }

        private void SendNotification(string[] parameters)
        {
            int code;
            // A code that is not a number falls back to 700000, the code HealthStatus uses.
            if (!int.TryParse(parameters[0], out code))
            {
                code = 700000;
            }
            // The fourth parameter, display data as JSON, is optional; parameters[1] and [2] must
            // be present.
            UIDisplayData displayData = parameters.Length > 3 ? JsonConvert.DeserializeObject<UIDisplayData>(parameters[3]) : new UIDisplayData();
            // parameters[2] is both the message ID and the key passed to TranslationManager for
            // the display text; DeviceInstanceID ties the message to this device.
            MessageNotify message = new MessageNotify(parameters[1], parameters[2], TranslationManager.GetDisplayMessage(parameters[2]), DeviceInstanceID, displayData);
            // The MessageNotify object itself, not JSON, is the payload of the notify item.
            ResultItem = LogOut.Notify(code, message.DisplayMessage, message, typeof(MessageNotify), ResultItem.PercentComplete);
            LogEventSender.OnNotify(new LoggerEventArgs(ResultItem));
        }
    }
}
