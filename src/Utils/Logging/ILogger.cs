using System;

namespace IXVEVO.Vision.Utils.Logging
{
    /// <summary>
    /// Writes log calls to the process's log file and raises them on EventSender.
    /// </summary>
    public interface ILogger
    {
        LoggerEventSvc EventSender { get; }

        void Dbg1(int code, string message, double percent = 0);
        void Dbg2(int code, string message, double percent = 0);
        void Dbg3(int code, string message, double percent = 0);
        void Test1(int code, string message, double percent = 0);
        LogItem Normal(int code, string message, object data = null, Type dataType = null, double percent = 0);
        LogItem Notify(int code, string message, object data = null, Type dataType = null, double percent = 0);
        LogItem Warn(int code, string message, object data = null, Type dataType = null, double percent = 0);
        LogItem Error(int code, string message, object data = null, Type dataType = null, double percent = 0);
        LogItem Critical(int code, string message, object data = null, Type dataType = null, double percent = 0);

        /// <summary>
        /// Raises offset + value / total * range as the progress.
        /// </summary>
        LogItem SetUpdatePercentage(double value, double total, double range, double offset = 0);

        LogSeverity SystemSeverityLevel();
        string GetLogFileName();
        string GetWorkingDirectory();
    }
}
