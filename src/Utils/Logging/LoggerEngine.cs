/*
 * Builds a log item for each call, appends it as one line to the shared log file in the program's
 * folder when its severity passes the level that flag files select, and raises the matching event
 * for the non-debug calls. Each public logging method funnels into Write, which builds the item
 * and does the filtering and file access, and then raises its own event with the returned item.
 * The debug and test methods only write and raise nothing. Engines share only the static file
 * lock.
 */
using System;
using System.IO;

namespace IXVEVO.Vision.Utils.Logging
{
    /// <summary>
    /// Logger of one component: every engine writes to the one log file of the process.
    /// </summary>
    public class LoggerEngine : ILogger
    {
        private const string LOG_FILE_NAME = "VALNOREN.LOG";
        /// <summary>
        /// Static, so lines from every engine and thread in the process are appended one at a time
        /// and never interleave.
        /// </summary>
        private static readonly object fileLock = new object();
        private readonly string component;

        /// <summary>
        /// Creates the logger of the named component.
        /// </summary>
        public LoggerEngine(string component)
        {
            this.component = component;
            // Each engine has its own event service, so a subscriber hears only the component
            // whose engine it attached to.
            EventSender = new LoggerEventSvc();
        }

        /// <summary>
        /// Raises each Normal, Notify, Warn, Error, Critical and progress call.
        /// </summary>
        public LoggerEventSvc EventSender { get; }

        /// <inheritdoc/>
        public void Dbg1(int code, string message, double percent = 0)
        {
            Write(LogSeverity.DbgLvl1, code, message, null, null, percent);
        }

        /// <inheritdoc/>
        public void Dbg2(int code, string message, double percent = 0)
        {
            Write(LogSeverity.DbgLvl2, code, message, null, null, percent);
        }

        /// <inheritdoc/>
        public void Dbg3(int code, string message, double percent = 0)
        {
            Write(LogSeverity.DbgLvl3, code, message, null, null, percent);
        }

        /// <inheritdoc/>
        public void Test1(int code, string message, double percent = 0)
        {
            Write(LogSeverity.Test1, code, message, null, null, percent);
        }

        /// <inheritdoc/>
        public LogItem Normal(int code, string message, object data = null, Type dataType = null, double percent = 0)
        {
            LogItem item = Write(LogSeverity.LvlNormal, code, message, data, dataType, percent);
            // The event is raised even when Write left the line out of the file, because severity
            // filtering applies only to the file.
            EventSender.OnResult(new LoggerEventArgs(item));
            return item;
        }

        /// <inheritdoc/>
        public LogItem Notify(int code, string message, object data = null, Type dataType = null, double percent = 0)
        {
            LogItem item = Write(LogSeverity.LvlUserNotify, code, message, data, dataType, percent);
            EventSender.OnNotify(new LoggerEventArgs(item));
            return item;
        }

        /// <inheritdoc/>
        public LogItem Warn(int code, string message, object data = null, Type dataType = null, double percent = 0)
        {
            LogItem item = Write(LogSeverity.LvlWarn, code, message, data, dataType, percent);
            EventSender.OnWarning(new LoggerEventArgs(item));
            return item;
        }

        /// <inheritdoc/>
        public LogItem Error(int code, string message, object data = null, Type dataType = null, double percent = 0)
        {
            LogItem item = Write(LogSeverity.LvlError, code, message, data, dataType, percent);
            EventSender.OnError(new LoggerEventArgs(item));
            return item;
        }

        /// <inheritdoc/>
        public LogItem Critical(int code, string message, object data = null, Type dataType = null, double percent = 0)
        {
            LogItem item = Write(LogSeverity.LvlCritical, code, message, data, dataType, percent);
            EventSender.OnCritical(new LoggerEventArgs(item));
            return item;
        }

        /// <inheritdoc/>
        public LogItem SetUpdatePercentage(double value, double total, double range, double offset = 0)
        {
            // For example, value 3, total 4, range 50 and offset 10 give 10 + 0.75 * 50 = 47.5; a
            // total of zero gives an infinite or NaN percent rather than an exception.
            double percent = offset + value / total * range;
            LogItem item = Write(LogSeverity.LvlNormal, 500000, "Progress", null, null, percent);
            EventSender.OnPercentageUpdate(new LoggerEventArgs(item));
            return item;
        }

        /// <summary>
        /// The level named by a flag file such as test1.flg in the working directory, the most
        /// verbose one when several are there; LvlNormal without one.
        /// </summary>
        public LogSeverity SystemSeverityLevel()
        {
            // Walks from Test1 down to DbgLvl1, so the most verbose flag wins: with only
            // dbglvl2.flg present, it returns DbgLvl2.
            for (LogSeverity level = LogSeverity.Test1; level > LogSeverity.LvlNormal; level--)
            {
                if (File.Exists(Path.Combine(GetWorkingDirectory(), level.ToString().ToLower() + ".flg")))
                {
                    return level;
                }
            }

            // Critical through Normal rank at or above this level, so those calls are always
            // written.
            return LogSeverity.LvlNormal;
        }

        /// <inheritdoc/>
        public string GetLogFileName()
        {
            return Path.Combine(GetWorkingDirectory(), LOG_FILE_NAME);
        }

        /// <summary>
        /// The program's folder.
        /// </summary>
        public string GetWorkingDirectory()
        {
            return AppContext.BaseDirectory;
        }

        private LogItem Write(LogSeverity severity, int code, string message, object data, Type dataType, double percent)
        {
            LogItem item = new LogItem(severity, code, message, component, data, dataType, percent);
            // Lower enum values are more urgent. The level is read on every call, so adding or
            // removing a flag file takes effect at once, at the cost of up to four file checks per
            // call.
            if (severity <= SystemSeverityLevel())
            {
                string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} {3}: {4}{5}", item.Time, severity, code, component, message, Environment.NewLine);
                lock (fileLock)
                {
                    File.AppendAllText(GetLogFileName(), line);
                }
            }

            // The item is returned even when it was not written, so the callers can still raise
            // their events with it.
            return item;
        }
    }
}
