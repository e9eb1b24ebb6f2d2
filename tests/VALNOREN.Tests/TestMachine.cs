/*
 * Builds one disposable sample machine in a temp folder. HOME and the XDG variables point at a
 * home inside it, a device tree copied from the built program folder is named by an environment
 * variable, and the update package is copied into the app data folder. The constructor creates one
 * Director and hooks each of its five log events both to an in-memory list and to the host
 * object's matching handler. Tests can then poll Events and WaitForNotify while the host still
 * gets every event. Initialize resets the files, forgets events and initializes the Director, and
 * SavedExecutions reads rows back from the SQLite database. ProgramCopy instead copies the whole
 * program folder to run it as separate processes with their own home and port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using IXVEVO.Vision.Dirctr.DNA;
using IXVEVO.Vision.HW;
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.Utils.Logging;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALNOREN.Tests
{
    /// <summary>
    /// The sample machine in a folder of its own: a home with the local application data and
    /// documents folders, a copy of the device tree, the update package installed, and one Director
    /// wired to the web host as VALNOREN wires it. Every event the Director raises is kept.
    /// </summary>
    public sealed class TestMachine
    {
        /// <summary>
        /// Goes up five levels from the test output folder to the repository root, then into the
        /// program's output for the same configuration: with a base of
        /// /r/tests/VALNOREN.Tests/bin/Debug/net10.0/ the parent name is Debug and the result is
        /// /r/src/bin/Debug/net10.0.
        /// </summary>
        public static readonly string ProgramFolder = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..",
            "src", "bin", new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net10.0"));

        /// <summary>
        /// Written from the Director's event threads and read by tests, so every access locks on
        /// this list.
        /// </summary>
        private readonly List<KeyValuePair<string, LogItem>> events = new List<KeyValuePair<string, LogItem>>();

        public TestMachine()
        {
            Root = Directory.CreateTempSubdirectory("valnoren").FullName;
            string home = Path.Combine(Root, "home");
            // These variables change the whole test process and are set before the Director is
            // created; AppData below is built under the same XDG data path.
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, ".local", "share"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
            AppData = Path.Combine(home, ".local", "share", "IXVEVO", "VALNOREN");
            Documents = Path.Combine(home, "Documents");
            Directory.CreateDirectory(AppData);
            Directory.CreateDirectory(Documents);
            TreeFile = Path.Combine(Root, "machine.json");
            // Points the program at the copied tree in the temp root, so tests can change and
            // reset it freely.
            Environment.SetEnvironmentVariable("VALNOREN_DEVICE_TREE", TreeFile);
            // Files must be in place before the Director is constructed below.
            ResetMachine();
            InstallPackage();

            App = new Director(false);
            // Each handler keeps the event before forwarding it, so the record survives even if
            // the host's handler throws.
            App.LogEventSender.Result += (s, e) => { Keep("Result", e); DirectorData.GetInstance().HostObj.OnDirectorResult(s, e); };
            App.LogEventSender.Notify += (s, e) => { Keep("Notify", e); DirectorData.GetInstance().HostObj.OnDirectorNotify(s, e); };
            App.LogEventSender.Error += (s, e) => { Keep("Error", e); DirectorData.GetInstance().HostObj.OnDirectorError(s, e); };
            App.LogEventSender.Warning += (s, e) => { Keep("Warning", e); DirectorData.GetInstance().HostObj.OnDirectorWarning(s, e); };
            App.LogEventSender.PercentageUpdate += (s, e) => { Keep("PercentageUpdate", e); DirectorData.GetInstance().HostObj.OnDirectorPercentageUpdate(s, e); };
        }

        public string Root { get; }
        public string AppData { get; }
        public string Documents { get; }
        public string TreeFile { get; }
        public Director App { get; }

        public string DatabaseFile
        {
            // The database file in the app data folder, named without an extension, that
            // SavedExecutions opens.
            get { return Path.Combine(AppData, "DADiags"); }
        }

        public void ResetMachine()
        {
            // Overwrites the tree, undoing changes such as a flashed firmware version.
            File.Copy(Path.Combine(ProgramFolder, "SampleMachine.json"), TreeFile, true);
        }

        public void InstallPackage()
        {
            // Overwrites any earlier copy of the package.
            File.Copy(Path.Combine(ProgramFolder, "dddwupkg.zip"), Path.Combine(AppData, "dddwupkg.zip"), true);
        }

        /// <summary>
        /// A fresh machine, events forgotten, and the director initialized on it.
        /// </summary>
        public void Initialize()
        {
            // The files are reset before App.Initialize loads them; events raised during
            // initialization are kept, so tests clear them again afterwards.
            ResetMachine();
            InstallPackage();
            ClearEvents();
            App.Initialize(false);
        }

        public IDeviceItem Device(string name)
        {
            // First throws if no device has this name.
            return App.DeviceList.Cast<IDeviceItem>().First(d => d.Name == name);
        }

        public void ClearEvents()
        {
            lock (events)
            {
                events.Clear();
            }
        }

        public IList<LogItem> Events(string eventName)
        {
            lock (events)
            {
                // ToList copies the matches inside the lock, so callers can enumerate them while
                // new events keep arriving.
                return events.Where(e => e.Key == eventName).Select(e => e.Value).ToList();
            }
        }

        /// <summary>
        /// Waits up to the given seconds, ten unless told, for a Notify whose message is message.
        /// </summary>
        public LogItem WaitForNotify(string message, double seconds = 10)
        {
            Stopwatch watch = Stopwatch.StartNew();
            LogItem item;
            // Matches events kept before the call as well, unless ClearEvents ran; returns null on
            // timeout, after about 50 polls for one second.
            while ((item = Events("Notify").FirstOrDefault(e => e.LogMessage == message)) == null && watch.Elapsed.TotalSeconds < seconds)
            {
                Thread.Sleep(20);
            }
            return item;
        }

        /// <summary>
        /// Rows of SolutionExecutions as "SolutionName|Outcome".
        /// </summary>
        public IList<string> SavedExecutions()
        {
            List<string> rows = new List<string>();
            // A fresh connection on each call, so it sees the rows the Director has written so
            // far.
            using (System.Data.SQLite.SQLiteConnection connection = new System.Data.SQLite.SQLiteConnection("Data Source=" + DatabaseFile))
            {
                connection.Open();
                // There is no ORDER BY, so rows come in the table's own order; the tests compare
                // whole lists.
                System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand("SELECT SolutionName, Outcome FROM SolutionExecutions", connection);
                using (System.Data.SQLite.SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(reader.GetString(0) + "|" + reader.GetString(1));
                    }
                }
            }
            return rows;
        }

        private void Keep(string eventName, LoggerEventArgs e)
        {
            lock (events)
            {
                // Only the ResultItem is kept, paired with the event's name.
                events.Add(new KeyValuePair<string, LogItem>(eventName, e.ResultItem));
            }
        }
    }

    /// <summary>
    /// Makes xUnit build a single TestMachine for every class in the "machine" collection and pass
    /// it to their constructors.
    /// </summary>
    [CollectionDefinition("machine")]
    public class MachineCollection : ICollectionFixture<TestMachine>
    {
    }

    /// <summary>
    /// A copy of the program's folder, run as its users run it, with a home of its own and the web
    /// host on a port of its own.
    /// </summary>
    public sealed class ProgramCopy
    {
        public ProgramCopy(int port)
        {
            Folder = Directory.CreateTempSubdirectory("valnoren-app").FullName;
            Home = Path.Combine(Folder, "home");
            // Copies the full folder tree without overwriting, into a folder that was just created
            // empty.
            foreach (string file in Directory.GetFiles(TestMachine.ProgramFolder, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(Folder, Path.GetRelativePath(TestMachine.ProgramFolder, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            string config = Path.Combine(Folder, "VALNOREN.dll.config");
            // Moves the host off the default address to the given port; Replace leaves the file
            // unchanged if that text is absent.
            File.WriteAllText(config, File.ReadAllText(config).Replace("127.0.0.1:5187", "127.0.0.1:" + port));
            AppData = Path.Combine(Home, ".local", "share", "IXVEVO", "VALNOREN");
            Directory.CreateDirectory(AppData);
            // The same package placement InstallPackage does for the test machine.
            File.Copy(Path.Combine(Folder, "dddwupkg.zip"), Path.Combine(AppData, "dddwupkg.zip"));
        }

        public string Folder { get; }
        public string Home { get; }
        public string AppData { get; }

        public Process Start(string program, string arguments)
        {
            // UseShellExecute must be false for the redirections to work.
            ProcessStartInfo start = new ProcessStartInfo(Path.Combine(Folder, program), arguments)
            {
                WorkingDirectory = Folder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            start.Environment["HOME"] = Home;
            start.Environment["XDG_DATA_HOME"] = Path.Combine(Home, ".local", "share");
            // The test process set this variable in TestMachine's constructor; removing it keeps
            // the child off the test machine's tree.
            start.Environment.Remove("VALNOREN_DEVICE_TREE");
            return Process.Start(start);
        }

        /// <summary>
        /// Runs the program to its end and gives its output.
        /// </summary>
        public string Run(string program, string arguments, string input = "")
        {
            using (Process process = Start(program, arguments))
            {
                process.StandardInput.Write(input);
                // Closing input gives the program end of input after the given text.
                process.StandardInput.Close();
                // Reads all output before waiting, so a full pipe cannot block the child; the run
                // must end within 60 seconds with exit code 0.
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }
    }
}
