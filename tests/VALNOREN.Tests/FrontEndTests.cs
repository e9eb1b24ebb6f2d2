/*
 * Checks the web host's SignalR hub and two process runs of a copied program: one started without
 * arguments, which launches the front end itself, and one in test mode with the front end started
 * separately. A final test drives save_logfiles through the shared machine, first with a writable
 * target and then with a directory blocking it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Vision.Models;
using IXVEVO.Vision.Models.DNA;
using IXVEVO.Vision.Utils.Logging;
using IXVEVO.Vision.Utils.MgrCnfg;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace VALNOREN.Tests
{
    /// <summary>
    /// The front end: starting VALNOREN with it or in test mode, and its requests over the web host.
    /// </summary>
    [Collection("machine")]
    public class FrontEndTests
    {
        private readonly TestMachine machine;

        public FrontEndTests(TestMachine machine)
        {
            this.machine = machine;
        }

        [Fact]
        public async Task WebHostHandsARequestToTheDirectorAndSendsItsEventsBack()
        {
            List<string> results = new List<string>();
            HubConnection connection = new HubConnectionBuilder().WithUrl(ConfigManager.GetAppSettings("WebHostUrl") + "/director").Build();
            // Handlers run off the test thread, so adds take the list's lock.
            connection.On<string>("Result", item => { lock (results) results.Add(item); });
            await connection.StartAsync();

            await connection.InvokeAsync("Request", new JsonRequest { Action = "appversion" });

            Stopwatch watch = Stopwatch.StartNew();
            // The reply arrives after InvokeAsync returns, so the list is polled every 20 ms for
            // up to 10 seconds before the assertion runs.
            while (!results.ToList().Any(r => r.Contains("Sending Version")) && watch.Elapsed.TotalSeconds < 10)
            {
                Thread.Sleep(20);
            }
            Assert.Contains(results.ToList(), r => r.Contains("Sending Version") && r.Contains("VALNOREN.dll") && r.Contains("AppVersion"));
            await connection.DisposeAsync();
        }

        [Fact]
        public void StartingWithoutArgumentsLaunchesTheFrontEndAndEndsWithIt()
        {
            ProgramCopy program = new ProgramCopy(5192);

            // The front end prints each message as "UI <event>: <item>", so "UI Result:" in this
            // output shows it ran the appversion line; it ends when it reaches the end of that
            // input.
            string output = program.Run("VALNOREN", string.Empty, "appversion\n");

            Assert.Contains("VALNOREN.EXE running and waiting on UI start.", output);
            Assert.Contains("UI Result:", output);
            Assert.Contains("VALNOREN.dll", output);
        }

        [Fact]
        public async Task TestModeServesAFrontEndStartedByHandUntilItAsksToExit()
        {
            ProgramCopy program = new ProgramCopy(5193);
            using (Process host = program.Start("VALNOREN", "test"))
            {
                // Reading the output from the start keeps the host from blocking on a full pipe
                // while the test waits.
                Task<string> hostOutput = host.StandardOutput.ReadToEndAsync();

                string ui = program.Run(Path.Combine("UI", "UIDDDW.exe"), string.Empty, "initialize\nexit\n");

                Assert.True(host.WaitForExit(20000));
                Assert.Equal(0, host.ExitCode);
                Assert.Contains("UI PercentageUpdate:", ui);
                // Either message ID is accepted, since which one is sent depends on whether the
                // process is privileged.
                Assert.Matches("\"LogMessage\":\"AppPermissionState\".*\"MessageID\":\"Running_admin_(true|false)\"", ui);
                Assert.Contains("\"LogMessage\":\"healthcheck\"", ui);
                Assert.Contains("\"LogMessage\":\"exit\"", ui);
                Assert.Contains("Initialization completed.", await hostOutput);
            }
        }

        [Fact]
        public void SaveLogFilesCopiesTheLogsOrShowsTheError()
        {
            // An older numbered log placed beside the current one must also reach the saved file.
            string older = Path.Combine(Path.GetDirectoryName(new LoggerEngine("test").GetLogFileName()), "VALNOREN1.LOG");
            string saved = Path.Combine(machine.Documents, "VALNOREN.LOG");
            File.WriteAllText(older, "an older log line");
            try
            {
                machine.ClearEvents();
                machine.App.ActionRequest(new JsonRequest { Action = "save_logfiles" });
                Assert.Contains("an older log line", File.ReadAllText(saved));
                MessageNotify box = (MessageNotify)machine.Events("Notify").Last().Data;
                Assert.Equal("The log files were saved to " + saved + ".", box.DisplayMessage);
                Assert.Equal("response:OK", box.DisplayData.UiDisplayData.Single().ActionName);
                Assert.Equal("OK", box.DisplayData.UiDisplayData.Single().Label);

                File.Delete(saved);
                // A directory under the saved file's name makes the copy fail, so the error text
                // is shown instead.
                Directory.CreateDirectory(saved);
                machine.ClearEvents();
                machine.App.ActionRequest(new JsonRequest { Action = "save_logfiles" });
                box = (MessageNotify)machine.Events("Notify").Last().Data;
                Assert.Equal("The log files could not be saved to " + saved + ".", box.DisplayMessage);
            }
            finally
            {
                // Removes the older log and, when present, the blocking directory.
                File.Delete(older);
                if (Directory.Exists(saved))
                {
                    Directory.Delete(saved);
                }
            }
        }
    }
}
