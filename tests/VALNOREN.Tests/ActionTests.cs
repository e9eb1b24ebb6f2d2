/*
 * Drives single device actions and JsonRequest actions against the shared test machine and checks
 * their effects in three places: the device tree JSON file, the rebuilt device list, and the
 * logger events the machine records by name. Every test calls machine.Initialize() first, and most
 * then call ClearEvents so their assertions see only events raised after that point. The "machine"
 * collection keeps these tests from running in parallel with the other classes in it, which share
 * the same machine and tree file.
 */
using System.IO;
using System.Linq;
using IXVEVO.Vision.HW;
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.Models;
using IXVEVO.Vision.Models.DNA;
using IXVEVO.Vision.Utils.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VALNOREN.Tests
{
    /// <summary>
    /// `VALNOREN actiontest &lt;verb&gt; &lt;instanceID&gt;`, as RunFromArgs runs each verb.
    /// </summary>
    [Collection("machine")]
    public class ActionTests
    {
        private const string Keyboard = "7&2B3C4D5E&0&0000";
        private const string Monitor = "5&2F3A4B5C&0&UID4352";
        private const string Dock = "5&3A4B5C6&0&5";
        private readonly TestMachine machine;

        public ActionTests(TestMachine machine)
        {
            this.machine = machine;
        }

        private IListDevice Find(string instanceID)
        {
            // Looks the device up again on each call, so after a rescan it returns the item the
            // list holds now rather than an older one.
            return machine.App.DeviceList[machine.App.DeviceList.FindIndexByDeviceInstanceID(instanceID)];
        }

        private bool EnabledInTree(string pnpDeviceID)
        {
            // Reads the Enabled flag straight from the tree file, matching InstanceID exactly and
            // case-sensitively; Single throws unless the ID occurs once.
            return JObject.Parse(File.ReadAllText(machine.TreeFile))["Devices"].Single(d => (string)d["InstanceID"] == pnpDeviceID).Value<bool>("Enabled");
        }

        private DeviceDataModel HealthCheckOf(string name)
        {
            // Healthcheck notifies carry the device model as a JSON string in Data; Last takes the
            // newest one for the name, so an earlier check of the same device is ignored.
            return machine.Events("Notify").Where(e => e.LogMessage == "healthcheck")
                .Select(e => JsonConvert.DeserializeObject<DeviceDataModel>((string)e.Data)).Last(m => m.Name == name);
        }

        private void Request(string action, string instanceID)
        {
            machine.App.ActionRequest(new JsonRequest { Action = action, InstanceID = instanceID });
        }

        [Fact]
        public void DisableAndEnableReachTheDeviceManager()
        {
            machine.Initialize();
            // The tree file holds the node under the device's PNPDeviceID, not under the instance
            // ID that Find uses.
            string keyboardID = Find(Keyboard).PNPDeviceID;

            Find(Keyboard).RunAction("SetDeviceProperty", new string[] { "Enabled", "false" });
            Assert.False(EnabledInTree(keyboardID));
            // The listed item keeps its old state until the list is read again; the tree reports a
            // disabled node with Status "Error", so Status is not "OK" after the rescan.
            machine.App.Rescan();
            IDeviceItem keyboard = (IDeviceItem)Find(Keyboard);
            Assert.Equal(false, keyboard.GetProperty("Enabled"));
            Assert.NotEqual("OK", keyboard.Status);

            Find(Keyboard).RunAction("SetDeviceProperty", new string[] { "Enabled", "true" });
            Assert.True(EnabledInTree(keyboardID));
        }

        [Fact]
        public void ToggleSendsTheDisabledAndTheEnabledDeviceOut()
        {
            machine.Initialize();
            machine.ClearEvents();

            Find(Keyboard).RunAction("SetDeviceProperty", new string[] { "Enabled", "false" });
            Find(Keyboard).RunAction("GetDeviceProperties", string.Empty);
            Find(Keyboard).RunAction("SetDeviceProperty", new string[] { "Enabled", "true" });
            Find(Keyboard).RunAction("GetDeviceProperties", string.Empty);

            // Exactly these two IDeviceItem results, in this order, must follow ClearEvents;
            // Enabled arrives as the strings "False" and "True".
            Assert.Equal(new[] { "False", "True" }, machine.Events("Result").Where(e => e.DataType == typeof(IDeviceItem))
                .Select(e => JsonConvert.DeserializeObject<DeviceDataModel>((string)e.Data).DeviceProperties["Enabled"]));
        }

        [Fact]
        public void HealthCheckRunsTheDatabaseSolutionAndSavesTheExecution()
        {
            machine.Initialize();
            Find(Monitor).RunAction("SetDeviceProperty", new string[] { "Enabled", "false" });

            Request("Solution: HealthCheck-Status", Monitor);
            Assert.NotNull(machine.WaitForNotify("SolutionComplete"));
            Assert.Equal("Error", HealthCheckOf("IXVEVO E24 G5 Monitor").DeviceProperties["Status"]);

            // Clearing here keeps the monitor's SolutionComplete notify from satisfying the wait
            // for the dock's run.
            machine.ClearEvents();
            Request("Solution: HealthCheck-Status", Dock);
            Assert.NotNull(machine.WaitForNotify("SolutionComplete"));
            Assert.Equal("OK", HealthCheckOf("IXVEVO USB-C Dock").DeviceProperties["Status"]);
            // Both runs are saved as Success, including the monitor's, whose device was disabled.
            Assert.Equal(new[] { "Solution: HealthCheck-Status|Success", "Solution: HealthCheck-Status|Success" }, machine.SavedExecutions());
        }

        [Fact]
        public void DisplayTroubleshootingSendsItsPromptWithATranslatedOkButton()
        {
            machine.Initialize();
            machine.ClearEvents();

            Find(Monitor).RunAction("SendNotification", new string[] { "710000", "SolutionWaitingUI", "Info_Message_Display_Troubleshooting",
                "{\"UiDisplayData\":[{\"Label\":\"Info_OK\",\"Type\":\"button\",\"ActionName\":\"Response: Action_display_troubleshooting_OK\",\"DataValues\":{}}]}" });

            LogItem prompt = machine.Events("Notify").Single();
            MessageNotify message = (MessageNotify)prompt.Data;
            // The message ID argument reaches LogMessage as its display text, and the button's
            // Label ID "Info_OK" becomes "OK" while its ActionName passes through unchanged.
            Assert.StartsWith("Check that the display cable", prompt.LogMessage);
            Assert.Equal("SolutionWaitingUI", message.NotificationType);
            DisplayData button = message.DisplayData.UiDisplayData.Single();
            Assert.Equal("OK", button.Label);
            Assert.Equal("Response: Action_display_troubleshooting_OK", button.ActionName);
        }

        [Fact]
        public void DiscoverAllBuildsTheDeviceListAgain()
        {
            machine.Initialize();
            IListDevice before = Find(Dock);

            Request("Solution: Discovery-ALL", Dock);

            // Discovery-ALL builds new list items, so the dock found now is a different object.
            Assert.NotSame(before, Find(Dock));
            Assert.Contains(machine.Events("Notify"), e => e.LogMessage == "rescan");
        }

        [Fact]
        public void AnInstanceIDThatNoDeviceHasDoesNothing()
        {
            machine.Initialize();
            machine.ClearEvents();

            Request("Solution: HealthCheck-Status", "NoSuchInstance");
            Request("Solution: IXVEVO Dock Flash FW", "NoSuchInstance");

            // A request with an ID that no device has makes neither solution raise a Notify or
            // Result event.
            Assert.Empty(machine.Events("Notify"));
            Assert.Empty(machine.Events("Result"));
        }
    }
}
