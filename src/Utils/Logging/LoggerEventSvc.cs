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
        public event LoggerEventHandler Result;
        public event LoggerEventHandler Notify;
        public event LoggerEventHandler Error;
        public event LoggerEventHandler Warning;
        public event LoggerEventHandler Critical;
        public event LoggerEventHandler PercentageUpdate;
        public event LoggerEventHandler Reply;

        public void OnResult(LoggerEventArgs e)
        {
            Result?.Invoke(this, e);
        }

        public void OnNotify(LoggerEventArgs e)
        {
            Notify?.Invoke(this, e);
        }

        public void OnError(LoggerEventArgs e)
        {
            Error?.Invoke(this, e);
        }

        public void OnWarning(LoggerEventArgs e)
        {
            Warning?.Invoke(this, e);
        }

        public void OnCritical(LoggerEventArgs e)
        {
            Critical?.Invoke(this, e);
        }

        public void OnPercentageUpdate(LoggerEventArgs e)
        {
            PercentageUpdate?.Invoke(this, e);
        }

        public void OnReply(LoggerEventArgs e)
        {
            Reply?.Invoke(this, e);
        }
    }
}
