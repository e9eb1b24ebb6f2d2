/*
 * Tests the device scan and the rules it rests on: a full `run` in a copy of the program,
 * Initialize on the shared machine, the detector called directly on a reset machine, port
 * placement from portlist.ini, queries of the device database, and the fallback when the update
 * package is gone. Results are read from a run's per-device .txt files, from the device list and
 * DirectorData's scan list, from the database handlers, and from the log file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVEVO.Vision.Dirctr.DNA;
using IXVEVO.Vision.Dirctr.DNA.DBHndl;
using IXVEVO.Vision.HW;
using IXVEVO.Vision.HW.Detect;
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.HW.Devices.Dock;
using IXVEVO.Vision.MgrInf;
using IXVEVO.Vision.MgrInf.DBCom;
using IXVEVO.Vision.Models;
using IXVEVO.Vision.Models.DNA;
using IXVEVO.Vision.Utils.Logging;
using Newtonsoft.Json;
using Xunit;

namespace VALNOREN.Tests
{
    /// <summary>
    /// `VALNOREN run`: the scan of the sample machine and the rules it rests on.
    /// </summary>
    [Collection("machine")]
    public class RunTests
    {
        /// <summary>
        /// The ID under which the database holds the Hook dock's ports, configurations and
        /// solutions; the port lookup uses its lower-case form.
        /// </summary>
        private const string Hook = "USB\\VID_03F0&PID_0667";
        private readonly TestMachine machine;

        public RunTests(TestMachine machine)
        {
            this.machine = machine;
        }

        [Fact]
        public void RunScansTheSampleMachineAndWritesEachDeviceResult()
        {
            ProgramCopy program = new ProgramCopy(5191);

            string output = program.Run("VALNOREN", "run");

            // A run prints its progress as percentages, plus a healthcheck line for each device.
            Assert.Matches(@"\d+% Progress", output);
            Assert.Contains("healthcheck:HID Keyboard Device STATUS:OK", output);
            Assert.True(File.Exists(Path.Combine(program.AppData, "DADiags")));
            Assert.True(File.Exists(Path.Combine(program.AppData, "storage", "HookDockFW.bin")));
            Assert.True(Directory.Exists(Path.Combine(program.AppData, "archive")));
            Dictionary<string, DeviceDataModel> results = new Dictionary<string, DeviceDataModel>();
            // Each .txt file holds one device model as JSON, and its name starts with the device
            // type; keying by Name lets a later file with the same name replace an earlier one.
            foreach (string file in Directory.GetFiles(program.Folder, "*.txt"))
            {
                DeviceDataModel model = JsonConvert.DeserializeObject<DeviceDataModel>(File.ReadAllText(file));
                Assert.StartsWith(model.DeviceType, Path.GetFileName(file));
                results[model.Name] = model;
            }
            Assert.Equal("Ethernet", results["Realtek USB GbE Family Controller"].PortID);
            Assert.Equal("FrontC", results["HID Keyboard Device"].PortID);
            Assert.Equal("Side", results["HID-compliant mouse"].PortID);
            Assert.Equal("BackLeftA", results["SanDisk Ultra USB Device"].PortID);
            // A free port is reported as a device named "Empty", here on BackRightC, with the
            // Device Scan solution offered.
            Assert.Equal("BackRightC", results["Empty"].PortID);
            Assert.Contains("Solution: Device Scan", results["Empty"].DeviceProperties["Solutions"]);
            Assert.Equal("IXVEVO USB-C Dock G5", results["IXVEVO USB-C Dock"].DeviceProperties["Model"]);
            Assert.Contains("Solution: HealthCheck-Status", results["IXVEVO USB-C Dock"].DeviceProperties["Solutions"]);
        }

        [Fact]
        public void InitializeGivesTheHookDockItsCodeNameModelAndConfiguration()
        {
            machine.Initialize();

            IDockItem dock = (IDockItem)machine.Device("IXVEVO USB-C Dock");
            Assert.Equal("Hook", dock.CodeName);
            Assert.Equal("IXVEVO USB-C Dock G5", dock.GetProperty("Model"));
            // One sub-device ID is expected per Hook configuration entry, with an empty one among
            // them.
            Assert.Equal(HookData.GetConfigList().Count, dock.SubDeviceIdCollection.Length);
            Assert.Contains("USB\\VID_0BDA&PID_8153", dock.SubDeviceIdCollection);
            Assert.Contains(string.Empty, dock.SubDeviceIdCollection);
            Assert.Equal("OK", dock.Status);
            Assert.NotEmpty(machine.Events("PercentageUpdate"));
        }

        [Fact]
        public void ScanTypesDevicesByClassAndUsbRules()
        {
            machine.ResetMachine();

            // The detector is called directly on a reset machine, without the app's
            // initialization.
            IDeviceList scan = new DetectionProvider().ScanDevicesAndAssignTypes(0, 100);

            Func<string, string> typeOf = name => scan.First(d => d.Name == name).Type;
            Assert.Equal("HIDKeyboard", typeOf("HID Keyboard Device"));
            Assert.Equal("NIC", typeOf("Realtek USB GbE Family Controller"));
            Assert.Equal("USBHub", typeOf("Generic SuperSpeed USB Hub"));
            Assert.Equal("USBController", typeOf("Intel(R) USB 3.10 eXtensible Host Controller - 1.20 (Microsoft)"));
            Assert.Equal("USBPort", typeOf("USB Mass Storage Device"));
            // Mass storage is typed as a USB port, while the USB input device is expected to get
            // "All Type"; exactly one device is the dock, and it is a DockItem.
            Assert.Equal("All Type", typeOf("USB Input Device"));
            Assert.IsType<DockItem>(scan.Single(d => d.Type == "Dock"));
        }

        [Fact]
        public void UsbPathJoinsTheAddressesOfTheAncestorsRootFirst()
        {
            machine.ResetMachine();
            DetectionProvider detector = new DetectionProvider();
            IDeviceList scan = detector.ScanDevicesAndAssignTypes(0, 100);
            IDeviceItem disk = (IDeviceItem)scan.First(d => d.Name == "SanDisk Ultra USB Device");

            // The last parent ID is expected to be the USB device node above the disk; the address
            // path lists each ancestor's Address from the root down, joined by colons, giving
            // eight fields here.
            Assert.Equal("USB\\VID_0781&PID_5581\\4C530001230918115363", disk.ParentIDList.Last());
            Assert.Equal("0:0:1310720:0:6:3:1:1", detector.GetUSBAddressPath(disk, scan));
        }

        [Fact]
        public void PortListIniAppendsHubIDsOnlyAtDebugLevel3()
        {
            // The flag file in the base directory sets debug level 3, and portlist.ini maps port
            // names to hub IDs; NoSuchPort matches no device and changes nothing.
            string flag = Path.Combine(AppContext.BaseDirectory, "dbglvl3.flg");
            File.WriteAllText("portlist.ini", "BackRightC=2807:3:1\nNoSuchPort=2807:3:2\n");
            Func<string> storagePort = () => DirectorData.GetInstance().DeviceScanList.First(d => d.Name == "USB Mass Storage Device").PortID;
            try
            {
                machine.Initialize();
                // Below level 3 the ini file is ignored, so the storage device gets no port.
                Assert.Equal(string.Empty, storagePort());

                File.WriteAllText(flag, string.Empty);
                machine.Initialize();
                // At level 3 its hub ID places the storage device on BackRightC, so no free
                // "Empty" entry is made for that port.
                Assert.Equal("BackRightC", storagePort());
                Assert.DoesNotContain(DirectorData.GetInstance().DeviceScanList, d => d.Name == "Empty");

                // A free port whose hub ID only shares the hub with a placed device leaves it there.
                File.WriteAllText("portlist.ini", "BackRightC=2807:1:9\n");
                machine.Initialize();
                Assert.Equal("BackLeftA", machine.Device("SanDisk Ultra USB Device").PortID);
                Assert.Contains(DirectorData.GetInstance().DeviceScanList, d => d.Name == "Empty" && d.PortID == "BackRightC");
            }
            finally
            {
                // Removing both files returns later Initialize calls to the normal level and port
                // list.
                File.Delete(flag);
                File.Delete("portlist.ini");
            }
        }

        [Fact]
        public void DatabaseGivesTheDockPortsConfigurationAndSolutions()
        {
            machine.Initialize();
            DBDataHandler db = new DBDataHandler();

            // Turns each port into "Name=hub,hub" so that the sequences compare by value and in
            // order.
            Func<IEnumerable<PortItem>, IEnumerable<string>> describe = ports => ports.Select(p => p.Name + "=" + string.Join(",", p.HubIDs));
            Assert.Equal(describe(HookData.DockPortIDs()), describe(db.GetDeviceAttributesFromDB(Hook.ToLower()).Select(a => new PortItem(a))));
            Assert.Equal(describe(AdicoraAData.DockPortIDs()), describe(db.GetDeviceAttributesFromDB("USB\\VID_03F0&PID_046B").Select(a => new PortItem(a))));
            // The Hook has exactly one configuration set, whose dependent IDs match HookData's
            // list in order.
            IList<IList<DeviceConfiguration>> configurations = db.GetDeviceConfigurations(Hook);
            Assert.Equal(HookData.GetConfigList().Select(c => c.DependentDeviceID), configurations.Single().Select(c => c.DependentDeviceID));
            IList<SolutionAction> solutions = db.GetDeviceSolutionActions(Hook, (int)eUISolutionLocation.Troubleshooting);
            // Names are sorted so the database's row order does not matter; solution 1004 must run
            // FlashFirmware before GetDeviceProperties.
            Assert.Equal(new[] { "Solution: HealthCheck-Status", "Solution: IXVEVO Dock Flash FW" }, solutions.Select(s => s.SolutionName).OrderBy(n => n));
            Assert.Equal(new[] { "FlashFirmware", "GetDeviceProperties" }, solutions.Single(s => s.SolutionID == 1004).actions.Select(a => a.CommandName));
            Assert.Empty(db.GetDeviceSolutionActions("DISPLAY\\HPN3465", (int)eUISolutionLocation.Troubleshooting));
            Assert.Null(db.GetDeviceBasicInfoFromDB("USB\\VID_FFFF&PID_FFFF"));

            Dictionary<string, object> condition = new Dictionary<string, object> { { "SolutionID", ">=1004" }, { "SolutionTypeID", 0 } };
            DataManager data = new DataManager(DBUtility.DBProvider);
            // The same conditions, a ">=1004" comparison string and a SolutionTypeID of 0, give
            // one row with the last argument false and two rows with it true.
            Assert.Single(data.GetInformationData("SELECT * FROM Solutions", condition, false));
            Assert.Equal(2, data.GetInformationData("SELECT * FROM Solutions", condition, true).Count);
        }

        [Fact]
        public void WithoutThePackageTheInstalledDatabaseIsUsed()
        {
            machine.Initialize();
            File.Delete(Path.Combine(machine.AppData, "dddwupkg.zip"));

            // With the package deleted, initialization must still read the dock's model from the
            // installed database and log the folder it searched.
            machine.App.Initialize(false);

            Assert.Equal("IXVEVO USB-C Dock G5", machine.Device("IXVEVO USB-C Dock").GetProperty("Model"));
            string log = File.ReadAllText(new LoggerEngine("test").GetLogFileName());
            Assert.Contains("No update package was found in " + machine.AppData, log);
        }
    }
}
