namespace IXVEVO.Vision.Utils.Logging
{
    /// <summary>
    /// Handler of every logger event.
    /// </summary>
    public delegate void LoggerEventHandler(object sender, LoggerEventArgs e);

    /// <summary>
    /// Carries the LogItem of a logger event.
    /// </summary>
    public class LoggerEventArgs : System.EventArgs
    {
        /// <summary>
        /// Wraps the item.
        /// </summary>
        public LoggerEventArgs(LogItem resultItem)
        {
            ResultItem = resultItem;
        }

        /// <summary>
        /// The item the event carries.
        /// </summary>
        public LogItem ResultItem { get; }
    }

    /// <summary>
    /// The events one component raises towards its listeners.
    /// </summary>
    public class LoggerEventSvc
    {
        /// <summary>
        /// A result, such as a device for the UI.
        /// </summary>
        public event LoggerEventHandler Result;
        /// <summary>
        /// A notification for the user.
        /// </summary>
        public event LoggerEventHandler Notify;
        /// <summary>
        /// An error.
        /// </summary>
        public event LoggerEventHandler Error;
        /// <summary>
        /// A warning.
        /// </summary>
        public event LoggerEventHandler Warning;
        /// <summary>
        /// A critical error.
        /// </summary>
        public event LoggerEventHandler Critical;
        /// <summary>
        /// Progress.
        /// </summary>
        public event LoggerEventHandler PercentageUpdate;
        /// <summary>
        /// A request that came back from the UI.
        /// </summary>
        public event LoggerEventHandler Reply;

        /// <summary>
        /// Raises the event of the same name.
        /// </summary>
        public void OnResult(LoggerEventArgs e)
        {
            Result?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the event of the same name.
        /// </summary>
        public void OnNotify(LoggerEventArgs e)
        {
            Notify?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the event of the same name.
        /// </summary>
        public void OnError(LoggerEventArgs e)
        {
            Error?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the event of the same name.
        /// </summary>
        public void OnWarning(LoggerEventArgs e)
        {
            Warning?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the event of the same name.
        /// </summary>
        public void OnCritical(LoggerEventArgs e)
        {
            Critical?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the event of the same name.
        /// </summary>
        public void OnPercentageUpdate(LoggerEventArgs e)
        {
            PercentageUpdate?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the event of the same name.
        /// </summary>
        public void OnReply(LoggerEventArgs e)
        {
            Reply?.Invoke(this, e);
        }
    }
}
