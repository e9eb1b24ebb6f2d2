namespace IXVEVO.Vision.Models
{
    /// <summary>
    /// A message for the UI: its kind, its message ID and text, and the buttons it shows.
    /// </summary>
    public class MessageNotify
    {
        /// <summary>
        /// A message without buttons.
        /// </summary>
        public MessageNotify()
        {
            DisplayData = new UIDisplayData();
        }

        /// <summary>
        /// A message of a kind with its ID and text, without buttons.
        /// </summary>
        public MessageNotify(string notificationType, string messageID, string displayMessage) : this()
        {
            NotificationType = notificationType;
            MessageID = messageID;
            DisplayMessage = displayMessage;
        }

        /// <summary>
        /// A message about a device, with its controls.
        /// </summary>
        public MessageNotify(string notificationType, string messageID, string displayMessage, string instanceID, UIDisplayData displayData)
            : this(notificationType, messageID, displayMessage)
        {
            InstanceID = instanceID;
            DisplayData = displayData;
        }

        /// <summary>
        /// Kind of message; "SolutionWaitingUI" waits for one of its buttons.
        /// </summary>
        public string NotificationType { get; set; }

        /// <summary>
        /// The ID of the message's text.
        /// </summary>
        public string MessageID { get; set; }

        /// <summary>
        /// The text shown.
        /// </summary>
        public string DisplayMessage { get; set; }

        /// <summary>
        /// Instance ID of the device the message is about, empty when none.
        /// </summary>
        public string InstanceID { get; set; }

        /// <summary>
        /// The controls shown.
        /// </summary>
        public UIDisplayData DisplayData { get; set; }
    }

    /// <summary>
    /// The controls a message shows.
    /// </summary>
    public class UIDisplayData
    {
        /// <summary>
        /// No controls.
        /// </summary>
        public UIDisplayData()
        {
            UiDisplayData = new System.Collections.Generic.List<DisplayData>();
        }

        /// <summary>
        /// The controls in order.
        /// </summary>
        public System.Collections.Generic.IList<DisplayData> UiDisplayData { get; set; }
    }

    /// <summary>
    /// One control: its label, its kind and the action it answers with.
    /// </summary>
    public class DisplayData
    {
        /// <summary>
        /// The action the control answers with.
        /// </summary>
        public string ActionName { get; set; }

        /// <summary>
        /// The control's label.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// The kind of control, such as "button".
        /// </summary>
        public string Type { get; set; }
    }
}
