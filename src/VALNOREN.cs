/*
 * Runs the console entry process for the director. It closes an earlier instance's window, starts
 * a spinning keep-alive thread, builds a Director and subscribes console handlers to its log
 * events, then acts on the command line. With no arguments it launches the UI executable and hides
 * the console, and the UI's exit later stops the spin. With arguments it initializes the director,
 * optionally runs one device action named by "actiontest", then stops the spin; "test" is the
 * exception and leaves the spin running until a result message reads "exit". The event handlers
 * forward to the host object unless running from the Windows Forms UI, then print to the console.
 */
using System;
using System.IO;
using System.Threading;

using Newtonsoft.Json;

using IXVEVO.Vision.Utils.Logging;
using IXVEVO.Vision.Models;
using IXVEVO.Vision.Models.DNA;
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.Dirctr.DNA.Common;
using IXVEVO.Vision.Utils.MgrCnfg;
using System.Diagnostics;

namespace IXVEVO.Vision.Dirctr.DNA
{
    public class VALNOREN
    {
        /// <summary>
        /// Counts device results written to files, so each file name gets a rising suffix.
        /// </summary>
        private static int countHolder = 0;
        private static IDirector app = null;
        private static ILogger LogOut = null;
        /// <summary>
        /// Shared stop flag for the keep-alive thread, set by OnExited, OnResult and the console
        /// path of RunFromArgs.
        /// </summary>
        private static Background background = null;
        /// <summary>
        /// Set when any command-line argument is given; together with printOutDevicesAsFiles it
        /// gates writing device results in OnResult.
        /// </summary>
        static bool runningCommandLine = false;
        /// <summary>
        /// Set only when the first argument is "run".
        /// </summary>
        static bool printOutDevicesAsFiles = false;


        [STAThread]
        static int Main(string[] args)
        {
            LogOut = new LoggerEngine("VALNOREN.Main");
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering Main()");

            // Runs before this process sets its own console title, so the title search finds an
            // earlier instance's window rather than this one.
            KillPreviousInstances();

            // ShowConsoleWindow later finds this console by the same title.
            Console.Title = DNAConstants.APP_NAME; // Changes the window title.

            try
            {
                background = new Background();
                // A new thread is a foreground thread by default, so it keeps the process alive
                // after Main returns until some path or handler sets Terminate.
                Thread bgThread = new Thread(background.SpinInfinite) { Priority = ThreadPriority.Lowest };
                bgThread.Start();

                app = new Director(false /* RunQuietly */);
                // Handlers are attached before RunFromArgs so events raised during Initialize and
                // the actions reach the console.
                app.LogEventSender.Result += OnResult;
                app.LogEventSender.Notify += OnNotify;
                app.LogEventSender.Reply += OnReply;
                app.LogEventSender.Error += OnError;
                app.LogEventSender.Warning += OnWarning;
                app.LogEventSender.PercentageUpdate += OnPercentageUpdate;
            }
            catch (Exception ex)
            {
                // On failure the message is shown and the console waits for Enter before going on
                // to RunFromArgs.
                Console.WriteLine(ex.Message);
                Console.ReadLine();
            }

            // The return value becomes the process exit code, and it is 0 in both paths as the
            // code stands.
            return RunFromArgs(args);
        }

        /// <summary>
        /// Asks any window titled "VALNOREN" to close by sending the system-command message with
        /// the close command.
        /// </summary>
        private static void KillPreviousInstances()
        {
            IntPtr hwnd = DLLImports.FindWindow(null, DNAConstants.APP_NAME);
            if (hwnd != IntPtr.Zero)
            {
                UIntPtr hWMClose = new UIntPtr(DNAConstants.SC_CLOSE);
                DLLImports.SendMessage(hwnd, DNAConstants.WM_SYSCOMMAND, hWMClose, IntPtr.Zero);
            }
        }

        static void OnExited(object sender, EventArgs eh)
        {
            // Raised when the launched UI process exits (EnableRaisingEvents is set), ending the
            // keep-alive loop so the process can close.
            background.Terminate = true;
        }

        /// <summary>
        /// Chooses console mode when any argument is given and UI mode otherwise, and returns the
        /// exit code for Main.
        /// </summary>
        static int RunFromArgs(string[] args)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering RunFromArgs()");
            int rtnValue = 0;

            if (args.Length > 0) // Run in console mode
            {
                ShowConsoleWindow(true);
                runningCommandLine = true;
                // "test" skips initialization and never sets Terminate here, so the process keeps
                // spinning until OnResult sees "exit".
                if (args[0] != "test")
                {
                    if (args[0] == "run")
                    {
                        // "run" only initializes and turns on writing device results to files; no
                        // action follows, because the action block needs "actiontest".
                        printOutDevicesAsFiles = true;
                    }

                    app.Initialize(false); // Set the system up.

                    // Form: actiontest <command> <instance ID>. Every command needs the third
                    // argument, and an unknown command does nothing.
                    if (args[0] == "actiontest" && args.Length > 1)
                    {
                        switch (args[1])
                        {
                            case "toggle":
                                if (args.Length > 2)
                                {
                                    // A result of -1 is treated as not found, and then no action
                                    // runs.
                                    int i = app.DeviceList.FindIndexByDeviceInstanceID(args[2]);

                                    if (i != -1)
                                    {
                                        // Disables then re-enables the device, reading its
                                        // properties after each step so both states get reported.
                                        app.DeviceList[i].RunAction("SetDeviceProperty", new string[] { "Enabled", "false" });
                                        app.DeviceList[i].RunAction("GetDeviceProperties", string.Empty);

                                        app.DeviceList[i].RunAction("SetDeviceProperty", new string[] { "Enabled", "true" });
                                        app.DeviceList[i].RunAction("GetDeviceProperties", string.Empty);
                                    }
                                }
                                break;
                            case "disable":
                                if (args.Length > 2)
                                {
                                    int i = app.DeviceList.FindIndexByDeviceInstanceID(args[2]);
                                    if (i != -1)
                                    {
                                        app.DeviceList[i].RunAction("SetDeviceProperty", new string[] { "Enabled", "false" });
                                    }
                                }
                                break;
                            case "enable":
                                if (args.Length > 2)
                                {
                                    int i = app.DeviceList.FindIndexByDeviceInstanceID(args[2]);
                                    if (i != -1)
                                    {
                                        app.DeviceList[i].RunAction("SetDeviceProperty", new string[] { "Enabled", "true" });
                                    }
                                }
                                break;
                            case "flashdock":
                                if (args.Length > 2)
                                {
                                    // These three commands go through ActionRequest with a named
                                    // solution action instead of calling a device action, so no
                                    // device lookup happens here.
                                    JsonRequest req = new JsonRequest();
                                    req.InstanceID = args[2];
                                    req.Action = "Solution: IXVEVO Dock Flash FW";
                                    app.ActionRequest(req);
                                }
                                break;
                            case "healthcheck":
                                if (args.Length > 2)
                                {
                                    JsonRequest req = new JsonRequest();
                                    req.InstanceID = args[2];
                                    req.Action = "Solution: HealthCheck-Status";
                                    app.ActionRequest(req);
                                }
                                break;
                            case "discoverall":
                                if (args.Length > 2)
                                {
                                    JsonRequest req = new JsonRequest();
                                    req.InstanceID = args[2];
                                    req.Action = "Solution: Discovery-ALL";
                                    app.ActionRequest(req);
                                }
                                break;
                            case "displaytroubleshooting":
                                if (args.Length > 2)
                                {
                                    int i = app.DeviceList.FindIndexByDeviceInstanceID(args[2]);

                                    if (i != -1)
                                    {
                                        // Arguments passed to SendNotification in order; the last
                                        // one is a JSON UI description with a single OK button.
                                        string[] strings = { "710000", "SolutionWaitingUI", "Info_Message_Display_Troubleshooting", "{\"UiDisplayData\":[{\"Label\":\"Info_OK\",\"Type\":\"button\",\"ActionName\":\"Response: Action_display_troubleshooting_OK\",\"DataValues\":{}}]}" };
                                        app.DeviceList[i].RunAction("SendNotification", strings);
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }

                    // Ends the keep-alive loop once the command is done, so the process can exit
                    // after Main returns.
                    background.Terminate = true;
                }
            }
            else // Run the header (which will start the UI)
            {
                // Prints the waiting message; passing 0 makes this path return 0.
                rtnValue = ShowConsoleStartUpMessage(0);

                Process runUI = new Process() { EnableRaisingEvents = true };
                runUI.Exited += OnExited;
                // The UI path is built from the working directory, then the UILocation app
                // setting, then the UI executable name.
                runUI.StartInfo.FileName = Path.Combine(
                    LogOut.GetWorkingDirectory(),
                    ConfigManager.GetAppSettings("UILocation"),
                    DNAConstants.UI_EXE);
                runUI.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                runUI.Start();

                // The console is hidden after the UI starts, and the spin thread keeps this
                // process alive until OnExited.
                ShowConsoleWindow(false);
            }

            return rtnValue;
        }

        static int ShowConsoleStartUpMessage(int inComingReturnCode)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering ShowStartUpMessage()");
            Console.WriteLine("\r\n" + @"VALNOREN.EXE running and waiting on UI start." + "\r\n");
            return inComingReturnCode;
        }

        static bool SaveTextFile(string fileName, string data)
        {
            bool rtnValue = false;
            // FileMode.Create overwrites any existing file of the same name.
            FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);
            if (fs != null)
            {
                // Returns true once the data is written and both streams are closed; exceptions
                // from opening the file are not caught here.
                StreamWriter sw = new StreamWriter(fs);
                sw.Write(data);
                rtnValue = true;
                sw.Close();
                fs.Close();
            }

            return rtnValue;
        }

        static void ShowConsoleWindow(bool show)
        {
            IntPtr hwnd = DLLImports.FindWindow(null, DNAConstants.APP_NAME);
            if (hwnd != IntPtr.Zero)
            {
                LogOut.Normal(500000 + RtnCDnaDir.Code, string.Format("Setting the Console window to show: {0}.", show));
                // Passes 1 to show and 0 to hide the window found by the console title.
                DLLImports.ShowWindow(hwnd, show ? 1 : 0);
            }
        }

        /// <summary>
        /// When the director reports no admin rights, raises an admin-required notification and
        /// exits the whole process with code 0; otherwise it returns with no effect.
        /// </summary>
        public static void CloseIfNotAdmin(string displayMessage = "Running as admin required!")
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering CloseIfNotAdmin()");
            if (!app.RunningAsAdmin())
            {
                MessageNotify mn = new MessageNotify("Error", "Info_Error_Admin_Required", displayMessage, "", null);
                LogOut.Notify(700000 + RtnCDnaDir.Code, "Running as admin required!", mn, typeof(MessageNotify));
                // Shows the console so the notification output is visible before exit.
                ShowConsoleWindow(true);
                runningCommandLine = true;
                Environment.Exit(0);
            }
        }

        static void OnReply(object sender, LoggerEventArgs e)
        {
            // The reply payload is read as a JSON string describing a request, which is fed
            // straight back into the director.
            JsonRequest req = JsonConvert.DeserializeObject<JsonRequest>((string)e.ResultItem.Data);
            app.ActionRequest(req);
        }

        static void OnResult(object sender, LoggerEventArgs lea)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering OnResult()");
            string strOut = lea.ResultItem.LogMessage;
            // Outside the Windows Forms UI the host object receives each event first; the same
            // pattern repeats in every handler below.
            if (!app.RunningFromWindowsFormUI)
                DirectorData.GetInstance().HostObj.OnDirectorResult(sender, lea);

            if (lea.ResultItem.DataType == typeof(IDeviceItem))
            {
                if (runningCommandLine && printOutDevicesAsFiles)
                {
                    // Incrementing before naming makes the first suffix 1; for example, a third
                    // device result of type Dock is saved as Dock3.txt in the current directory.
                    ++countHolder;
                    DeviceDataModel ddm = JsonConvert.DeserializeObject<DeviceDataModel>((string)lea.ResultItem.Data);
                    strOut = (string)lea.ResultItem.Data;
                    SaveTextFile(string.Format("{0}{1}.txt", ddm.DeviceType, countHolder), strOut);
                    Console.WriteLine(strOut);
                }
            }

            // A result whose log message is exactly "exit" stops the keep-alive loop; device
            // results written to file replace strOut with their JSON, so those are compared by
            // their JSON instead.
            if (strOut == "exit")
            {
                background.Terminate = true;
            }
        }

        static void OnNotify(object sender, LoggerEventArgs lea)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering OnNotify()");
            string strOut = lea.ResultItem.LogMessage;
            if (!app.RunningFromWindowsFormUI)
                DirectorData.GetInstance().HostObj.OnDirectorNotify(sender, lea);

            // A "healthcheck" notification carries device JSON, and the printed line becomes, for
            // example, healthcheck:Dock STATUS:OK.
            if (strOut == "healthcheck")
            {
                DeviceDataModel ddm = JsonConvert.DeserializeObject<DeviceDataModel>((string)lea.ResultItem.Data);
                strOut = string.Format("{0}:{1} STATUS:{2}", lea.ResultItem.LogMessage, ddm.Name, ddm.DeviceProperties["Status"]);
            }

            Console.WriteLine(strOut);
        }

        /// <summary>
        /// Prints critical events the same way as errors and warnings.
        /// </summary>
        static void OnCritical(object sender, LoggerEventArgs lea)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering OnCritical()");
            if (!app.RunningFromWindowsFormUI)
                DirectorData.GetInstance().HostObj.OnDirectorCritical(sender, lea);
            Console.WriteLine(lea.ResultItem.LogMessage);
        }

        static void OnError(object sender, LoggerEventArgs lea)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering OnError()");
            if (!app.RunningFromWindowsFormUI)
                DirectorData.GetInstance().HostObj.OnDirectorError(sender, lea);
            Console.WriteLine(lea.ResultItem.LogMessage);
        }

        static void OnWarning(object sender, LoggerEventArgs lea)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering OnWarning()");
            if (!app.RunningFromWindowsFormUI)
                DirectorData.GetInstance().HostObj.OnDirectorWarning(sender, lea);
            Console.WriteLine(lea.ResultItem.LogMessage);
        }

        static void OnPercentageUpdate(object sender, LoggerEventArgs lea)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering OnUpdatePercentage()");
            string strOut = lea.ResultItem.LogMessage;
            if (!app.RunningFromWindowsFormUI)
                DirectorData.GetInstance().HostObj.OnDirectorPercentageUpdate(sender, lea);

            // Only positive percentages are shown, and the cast truncates, so 42.7 with the
            // message Copying prints as "42% Copying", while 0 prints the message alone.
            if (lea.ResultItem.PercentComplete > 0.0)
            {
                strOut = string.Format("{0}% {1}", (int)lea.ResultItem.PercentComplete, lea.ResultItem.LogMessage);
            }
            Console.WriteLine(strOut);
        }
    }
}
