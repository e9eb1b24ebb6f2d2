using System;

namespace IXVEVO.Vision.Utils.Logging
{
    /// <summary>
    /// One written log call: its code, message, component and the data it carries to the UI.
    /// </summary>
    public class LogItem
    {
        /// <summary>
        /// An empty item.
        /// </summary>
        public LogItem()
        {
        }

        /// <summary>
        /// An item with every field given.
        /// </summary>
        public LogItem(LogSeverity severity, int code, string message, string component, object data, Type dataType, double percent)
        {
            Severity = severity;
            ReturnCode = code.ToString();
            LogMessage = message;
            Component = component;
            Data = data;
            DataType = dataType;
            PercentComplete = percent;
            Time = DateTime.Now;
        }

        /// <summary>
        /// Severity of the call that wrote the item.
        /// </summary>
        public LogSeverity Severity { get; set; }

        /// <summary>
        /// The code as text.
        /// </summary>
        public string ReturnCode { get; set; }

        /// <summary>
        /// The message.
        /// </summary>
        public string LogMessage { get; set; }

        /// <summary>
        /// The component that wrote the item.
        /// </summary>
        public string Component { get; set; }

        /// <summary>
        /// Data for the UI, such as a MessageNotify or a JSON string.
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// The type that Data stands for.
        /// </summary>
        public Type DataType { get; set; }

        /// <summary>
        /// Progress in percent.
        /// </summary>
        public double PercentComplete { get; set; }

        /// <summary>
        /// When the item was written.
        /// </summary>
        public DateTime Time { get; set; }
    }
}
