/*
 * Runs solutions through the shared TestMachine and checks what they leave behind. Covered are the
 * firmware flash, which must rewrite the version in the device tree file, and the same flash
 * failing once its image file is deleted. A troubleshooting solution must pause until a response
 * request arrives. An execution must still be saved when its result is added to the handler's
 * saveList after the run. The tests on the machine initialize it, clear the kept events and send a
 * request through the Director. They then poll for the SolutionComplete notify before reading the
 * saved rows from the database. The last test drives a standalone SolutionManager against a
 * recording device instead.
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
using IXVEVO.Vision.MgrSol;
using IXVEVO.Vision.Models.DNA;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VALNOREN.Tests
{
    /// <summary>
    /// Solutions from DADiags: the dock's firmware flash, and solutions that wait for the front end.
    /// </summary>
    [Collection("machine")]
    public class SolutionTests
    {
        /// <summary>
        /// Instance ID used to look the dock up in the device list and sent as the InstanceID of
        /// its requests.
        /// </summary>
        private const string Dock = "5&3A4B5C6&0&5";
        private const string Monitor = "5&2F3A4B5C&0&UID4352";
        /// <summary>
        /// Given by xUnit from the "machine" collection, so every test here shares one machine and
        /// one Director; this is why each test on the machine starts with Initialize.
        /// </summary>
        private readonly TestMachine machine;

        public SolutionTests(TestMachine machine)
        {
            this.machine = machine;
        }

        /// <summary>
        /// A device that records the actions run on it; "Fail" fails.
        /// </summary>
        private class RecordingDevice : DeviceItem
        {
            public readonly List<string> Actions = new List<string>();

            /// <summary>
            /// Records the name before deciding, so a failing "Fail" still shows in Actions;
            /// returning false only for "Fail" lets a test make a solution fail at a chosen step.
            /// </summary>
            public override bool RunAction(string actionName, params string[] parameters)
            {
                Actions.Add(actionName);
                return actionName != "Fail";
            }
        }

        private string DockFirmwareInTree()
        {
            // Reads the file on disk, not the in-memory device list, so the assertion sees the
            // version as it was written out; Single throws if the named device is missing or
            // listed twice.
            return (string)JObject.Parse(File.ReadAllText(machine.TreeFile))["Devices"].Single(d => (string)d["Name"] == "IXVEVO USB-C Dock")["FirmwareVersion"];
        }

        private void Request(string action, string instanceID)
        {
            // Goes in through Director.ActionRequest with only Action and InstanceID set.
            machine.App.ActionRequest(new JsonRequest { Action = action, InstanceID = instanceID });
        }

        [Fact]
        public void FlashDockWritesTheImageVersionAndSavesTheExecution()
        {
            machine.Initialize();
            // Drops the events raised by initialization, so later Events and WaitForNotify calls
            // only see what the solution raises.
            machine.ClearEvents();

            Request("Solution: IXVEVO Dock Flash FW", Dock);

            // WaitForNotify returns null after ten seconds, so this fails the test if the solution
            // never completes.
            Assert.NotNull(machine.WaitForNotify("SolutionComplete"));
            Assert.Equal("1.0.25.0", DockFirmwareInTree());
            // Result events typed as IDeviceItem carry the device as JSON text, so the check is a
            // substring match on the serialized property.
            Assert.Contains(machine.Events("Result"), e => e.DataType == typeof(IDeviceItem) && ((string)e.Data).Contains("\"FirmwareVersion\":\"1.0.25.0\""));
            // Exactly one saved row, in the "SolutionName|Outcome" form SavedExecutions builds.
            Assert.Equal(new[] { "Solution: IXVEVO Dock Flash FW|Success" }, machine.SavedExecutions());
        }

        [Fact]
        public void FlashWithoutTheImageFailsAndKeepsTheVersion()
        {
            machine.Initialize();
            // Done after Initialize and before the request, so the solution runs without its
            // image; File.Delete does nothing if the file is already absent.
            File.Delete(Path.Combine(machine.AppData, "storage", "HookDockFW.bin"));
            machine.ClearEvents();

            Request("Solution: IXVEVO Dock Flash FW", Dock);

            // The failing solution still completes, and the error events, the unchanged version
            // and a Failed row all show that the flash did not happen.
            Assert.NotNull(machine.WaitForNotify("SolutionComplete"));
            Assert.NotEmpty(machine.Events("Error"));
            Assert.Equal("1.0.21.0", DockFirmwareInTree());
            Assert.Equal(new[] { "Solution: IXVEVO Dock Flash FW|Failed" }, machine.SavedExecutions());
        }

        [Fact]
        public void DisplayTroubleshootingWaitsForTheAnswerOfTheFrontEnd()
        {
            // The flag is written before Initialize, and the finally block removes it even when an
            // assertion throws, so tests that follow on the shared machine never see it.
            string flag = Path.Combine(AppContext.BaseDirectory, "test1.flg");
            File.WriteAllText(flag, string.Empty);
            try
            {
                machine.Initialize();
                // Solutions is read as one string, so these checks are substring matches.
                string solutions = (string)machine.Device("IXVEVO E24 G5 Monitor").GetProperty("Solutions");
                Assert.Contains("Solution: Display Troubleshooting", solutions);
                Assert.Contains("Solution: Advisory c07636296", solutions);
                machine.ClearEvents();

                Request("Solution: Display Troubleshooting", Monitor);
                // Waits for the notify whose message is the translated display text, taken from
                // the same TranslationManager, rather than a fixed string.
                Assert.NotNull(machine.WaitForNotify(IXVEVO.Vision.Utils.MgrTran.TranslationManager.GetDisplayMessage("Info_Message_Display_Troubleshooting")));
                // Without this pause the two checks below could pass only because the run had not
                // got that far yet.
                Thread.Sleep(200);
                Assert.Null(machine.Events("Notify").FirstOrDefault(e => e.LogMessage == "SolutionComplete"));
                Assert.Empty(machine.SavedExecutions());

                // The response for the same monitor releases the paused solution; only then must
                // it complete and save one Success row.
                Request("Response: Action_display_troubleshooting_OK", Monitor);
                Assert.NotNull(machine.WaitForNotify("SolutionComplete"));
                Assert.Equal(new[] { "Solution: Display Troubleshooting|Success" }, machine.SavedExecutions());
            }
            finally
            {
                File.Delete(flag);
            }
        }

        [Fact]
        public void AnExecutionIsSavedWhenTheHandlerListsItsResultLate()
        {
            machine.Initialize();
            machine.ClearEvents();
            // The singleton holds the SolutionHdlr and SolutionMgr that the Director itself uses.
            DirectorData data = DirectorData.GetInstance();
            IDeviceList devices = new DeviceList();
            // A list holding only the dock taken from the Director's own list.
            devices.Add(machine.App.DeviceList[machine.App.DeviceList.FindIndexByDeviceInstanceID(Dock)]);
            SolutionAction solution = data.SolutionHdlr.GetSolution(Dock, "Solution: HealthCheck-Status", null);

            // SolutionHandler.RunSolutionForDevice, its caller held between the run and the adding
            // of the result to saveList.
            ExecutionResult result = data.SolutionMgr.ApplySolutions(devices, JsonConvert.SerializeObject(new[] { solution }));
            // The return value is ignored; this gives the run up to one second to finish before
            // its result reaches saveList, which is the late case under test.
            machine.WaitForNotify("SolutionComplete", 1);
            data.SolutionHdlr.saveList.Add(result);

            // Events are not cleared in between, so this passes as soon as any SolutionComplete is
            // kept; the saved row is the real check.
            Assert.NotNull(machine.WaitForNotify("SolutionComplete"));
            Assert.Equal(new[] { "Solution: HealthCheck-Status|Success" }, machine.SavedExecutions());
        }

        [Fact]
        public void SolutionManagerRunsActionsInOrderPausesAndResumesOnTheAnswer()
        {
            SolutionManager manager = new SolutionManager();
            List<string> completed = new List<string>();
            // The handler may run on another thread, hence the lock; Data holds the serialized
            // ExecutionResult, read back at the end.
            manager.EventSender.Notify += (s, e) => { if (e.ResultItem.LogMessage == "SolutionComplete") lock (completed) completed.Add((string)e.ResultItem.Data); };
            RecordingDevice device = new RecordingDevice();
            IDeviceList devices = new DeviceList();
            devices.Add(device);
            SolutionAction solution = new SolutionAction { SolutionName = "Solution: Test", SolutionID = 1 };
            solution.actions.Add(new ActionItem { CommandName = "First" });
            // The third parameter's Name holds nested JSON naming "Response: Go", the action the
            // pause waits for.
            solution.actions.Add(new ActionItem { CommandName = "SendNotification", CommandParameters =
                "[{\"Name\":\"1\"},{\"Name\":\"SolutionWaitingUI\",\"DataValue\":\"Info_OK\"},{\"Name\":\"{\\\"UiDisplayData\\\":[{\\\"ActionName\\\":\\\"Response: Go\\\"}]}\"}]" });
            solution.actions.Add(new ActionItem { CommandName = "Last" });

            // Returns once the notification pauses the run, so "Last" has not run yet.
            ExecutionResult result = manager.ApplySolutions(devices, JsonConvert.SerializeObject(new[] { solution }));
            Assert.Equal("WaitingUI", result.Outcome);
            Assert.Equal(new[] { "First", "SendNotification" }, device.Actions);
            // An answer naming another action returns null and leaves the solution paused.
            Assert.Null(manager.ContinueApplySolutions(new JsonRequest { Action = "Response: Other" }));

            // The lower-case answer still matches and returns the same result object; the rest
            // runs in the background, hence the polling below.
            Assert.Same(result, manager.ContinueApplySolutions(new JsonRequest { Action = "response: go" }));
            Stopwatch watch = Stopwatch.StartNew();
            // Polls every 20 ms for up to ten seconds for the completion notify.
            while (completed.Count == 0 && watch.Elapsed.TotalSeconds < 10)
            {
                Thread.Sleep(20);
            }
            Assert.Equal(new[] { "First", "SendNotification", "Last" }, device.Actions);
            Assert.Equal("Success", JsonConvert.DeserializeObject<ExecutionResult>(completed.Single()).Outcome);

            // The solution is serialized again below, so the swapped action takes effect; Actions
            // keeps the first run's entries.
            solution.actions[1] = new ActionItem { CommandName = "Fail" };
            ExecutionResult failed = manager.ApplySolutions(devices, JsonConvert.SerializeObject(new[] { solution }));
            Assert.Equal("Failed", failed.Outcome);
            // The run stops at the failing action, "Last" never runs, and ApplySolutions returns
            // Failed straight away.
            Assert.Equal(new[] { "First", "SendNotification", "Last", "First", "Fail" }, device.Actions);
        }
    }
}
