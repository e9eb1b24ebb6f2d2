using System;

namespace IXVEVO.Vision.Utils.Logging
{
    /// <summary>
    /// Writes log calls to the process's log file and raises them on EventSender.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Raises each Normal, Notify, Warn, Error, Critical and progress call.
        /// </summary>
        LoggerEventSvc EventSender { get; }

        /// <summary>
        /// Writes a first-level debug line.
        /// </summary>
        void Dbg1(int code, string message, double percent = 0);
        /// <summary>
        /// Writes a second-level debug line.
        /// </summary>
        void Dbg2(int code, string message, double percent = 0);
        /// <summary>
        /// Writes a third-level debug line.
        /// </summary>
        void Dbg3(int code, string message, double percent = 0);
        /// <summary>
        /// Writes a test line.
        /// </summary>
        void Test1(int code, string message, double percent = 0);
        /// <summary>
        /// Writes a line and raises Result.
        /// </summary>
        LogItem Normal(int code, string message, object data = null, Type dataType = null, double percent = 0);
        /// <summary>
        /// Writes a line and raises Notify.
        /// </summary>
        LogItem Notify(int code, string message, object data = null, Type dataType = null, double percent = 0);
        /// <summary>
        /// Writes a line and raises Warning.
        /// </summary>
        LogItem Warn(int code, string message, object data = null, Type dataType = null, double percent = 0);
        /// <summary>
        /// Writes a line and raises Error.
        /// </summary>
        LogItem Error(int code, string message, object data = null, Type dataType = null, double percent = 0);
        /// <summary>
        /// Writes a line and raises Critical.
        /// </summary>
        LogItem Critical(int code, string message, object data = null, Type dataType = null, double percent = 0);

        /// <summary>
        /// Raises offset + value / total * range as the progress.
        /// </summary>
        LogItem SetUpdatePercentage(double value, double total, double range, double offset = 0);

        /// <summary>
        /// The level up to which calls are written.
        /// </summary>
        LogSeverity SystemSeverityLevel();
        /// <summary>
        /// The process's log file.
        /// </summary>
        string GetLogFileName();
        /// <summary>
        /// The program's folder.
        /// </summary>
        string GetWorkingDirectory();
    }
}
