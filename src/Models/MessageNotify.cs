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

        public MessageNotify(string notificationType, string messageID, string displayMessage) : this()
        {
            NotificationType = notificationType;
            MessageID = messageID;
            DisplayMessage = displayMessage;
        }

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

        public string MessageID { get; set; }

        public string DisplayMessage { get; set; }

        /// <summary>
        /// Instance ID of the device the message is about, empty when none.
        /// </summary>
        public string InstanceID { get; set; }

        public UIDisplayData DisplayData { get; set; }
    }

    /// <summary>
    /// The controls a message shows.
    /// </summary>
    public class UIDisplayData
    {
        public UIDisplayData()
        {
            UiDisplayData = new System.Collections.Generic.List<DisplayData>();
        }

        public System.Collections.Generic.IList<DisplayData> UiDisplayData { get; set; }
    }

    /// <summary>
    /// One control: its label, its kind and the action it answers with.
    /// </summary>
    public class DisplayData
    {
        public string ActionName { get; set; }

        public string Label { get; set; }

        public string Type { get; set; }
    }
}
