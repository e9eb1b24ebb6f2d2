using IXVEVO.Vision.Dirctr.DNA.DBHndl;
using IXVEVO.Vision.HW;
using IXVEVO.Vision.HW.Detect;
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.HW.Devices.Dock;
using IXVEVO.Vision.HW.PCim;
using System.IO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.SignalR.Client;
using System.Diagnostics;
using IXVEVO.Vision.Dirctr.DNA.RestSvr;
using IXVEVO.Vision.Dirctr.DNA.RestSvr.Interfaces;
using IXVEVO.Vision.MgrSol;
using IXVEVO.Vision.Models;
using IXVEVO.Vision.Models.DNA;
using IXVEVO.Vision.Utils.Logging;
using IXVEVO.Vision.Utils.MgrCnfg;
using IXVEVO.Vision.Utils.MgrTran;
using IXVEVO.Vision.Utils.MgrTran.Resources;
using System.Security.Principal;


namespace IXVEVO.Vision.Dirctr.DNA {
    /// <summary>
    /// Implements both IDirector and IWebHosterSrv; the WebHoster built in the constructor is
    /// handed this instance, and the requests it receives come back as Reply events handled by
    /// OnReply.
    /// </summary>
    public class Director : IDirector, IWebHosterSrv {
        /// <summary>
        /// Outgoing event channel: every message meant for subscribers is raised on this sender, so
        /// whoever is subscribed to it sees results, notifications, warnings, errors, critical
        /// messages and percentage updates.
        /// </summary>
        private LoggerEventSvc logEventSndr;
        /// <summary>
        /// The hub connection we will use
        /// </summary>
        public HubConnection hubConnection;

        /// <summary>
        /// Logger whose Critical, Error, Warn, Normal, Notify and SetUpdatePercentage calls return
        /// the LogItem that this class stores as ResultItem; that is how both the last message and
        /// the running progress are tracked.
        /// </summary>
        private ILogger LogOut;

        /// <summary>
        /// When true the constructor does not start the web host, so requests must reach this class
        /// by direct calls such as ActionRequest rather than through OnReply.
        /// </summary>
        public bool RunningFromWindowsFormUI { get; set; }
        /// <summary>
        /// Most recent log item; its PercentComplete is the running progress value that each scan
        /// step reads as its starting offset and that SendToUI attaches to every outgoing message
        /// it logs.
        /// </summary>
        public LogItem ResultItem { get; set; }
        /// <summary>
        /// Instance ID of the device treated as primary; set by the primary_device action and reset
        /// by SetPrimaryInstanceIDByType during each rescan, then used to find the dock for port
        /// setup and to compute primaryIndex in FillDeviceListByType.
        /// </summary>
        private string primaryInstanceID = string.Empty;


        /// <summary>
        /// Builds the shared service objects in DirectorData and hooks their event senders to this
        /// instance's handlers before any of them can raise events; the detector and solution
        /// manager forward all six event kinds, the web host only Reply.
        /// </summary>
        public Director(bool windowsFormUI = false) {
            LogOut = new LoggerEngine("IXVEVO.Vision.Dirctr.DNA.Director");
            RunningFromWindowsFormUI = windowsFormUI;

            ResultItem = new LogItem();
            logEventSndr = new LoggerEventSvc();
            // The logger's own Result and PercentageUpdate events are forwarded as well, so
            // results and percentage updates raised inside the logger reach LogEventSender
            // subscribers.
            LogOut.EventSender.Result += OnResult;
            LogOut.EventSender.PercentageUpdate += OnPercentageUpdate;

            DirectorData.GetInstance().Detector = new DetectionProvider();
            DirectorData.GetInstance().Detector.EventSender.Result += OnResult;
            DirectorData.GetInstance().Detector.EventSender.Notify += OnNotify;
            DirectorData.GetInstance().Detector.EventSender.Error += OnError;
            DirectorData.GetInstance().Detector.EventSender.Warning += OnWarning;
            DirectorData.GetInstance().Detector.EventSender.Critical += OnCritical;
            DirectorData.GetInstance().Detector.EventSender.PercentageUpdate += OnPercentageUpdate;
            DirectorData.GetInstance().SolutionMgr = new SolutionManager();
            DirectorData.GetInstance().SolutionMgr.EventSender.Result += OnResult;
            DirectorData.GetInstance().SolutionMgr.EventSender.Notify += OnNotify;
            DirectorData.GetInstance().SolutionMgr.EventSender.Error += OnError;
            DirectorData.GetInstance().SolutionMgr.EventSender.Warning += OnWarning;
            DirectorData.GetInstance().SolutionMgr.EventSender.Critical += OnCritical;
            DirectorData.GetInstance().SolutionMgr.EventSender.PercentageUpdate += OnPercentageUpdate;
            DirectorData.GetInstance().DBHandler = new DBDataHandler();
            DirectorData.GetInstance().HostObj = new WebHoster(this);
            DirectorData.GetInstance().HostObj.EventSender.Reply += OnReply;
            DirectorData.GetInstance().DbUpdater = new DBUpdater();


            // The web host is started only outside the Windows Forms front end; in that mode the
            // host is created and subscribed but never run here.
            if (!RunningFromWindowsFormUI) {
                DirectorData.GetInstance().HostObj.RunAsync();

            }

            // SolutionHdlr is needed by OnNotify, ActionRequest and FillDeviceSolutions, all of
            // which read it from DirectorData rather than from a field.
            DirectorData.GetInstance().SolutionHdlr = new SolutionHandler();

        }

        /// <summary>
        /// provides interface to subscribe or receive message from RDU
        /// </summary>
        public LoggerEventSvc LogEventSender {
            get { return logEventSndr; }
            // Replacing the sender does not move existing subscriptions: all later raises go
            // through the new instance, so handlers attached only to the old one stop receiving.
            set {
                logEventSndr = value;
            }
        }

        /// <summary>
        /// Results are forwarded as they arrive, without translation or re-logging, unlike
        /// notifications, warnings, errors and critical messages, which are rebuilt through
        /// SendToUI.
        /// </summary>
        private void OnResult(object sender, LoggerEventArgs lea) {
            logEventSndr.OnResult(lea);
        }

        private void OnNotify(object sender, LoggerEventArgs lea) {
            // A SolutionComplete notification triggers saving the solution run to the database;
            // saveList is cleared only when the save reports success, so its entries stay in the
            // list after a failed save.
            if(lea.ResultItem.LogMessage == "SolutionComplete") {
                if (DirectorData.GetInstance().SolutionHdlr.SaveSolutionExecutionToDB()) {
                    DirectorData.GetInstance().SolutionHdlr.saveList.Clear();
                }
            }
            // ReturnCode is held as a string (SendApplicationVersion fills it with ToString);
            // Convert.ToInt32 turns a null string into 0 and throws FormatException on non-numeric
            // text.
            NotifyToUI(Convert.ToInt32(lea.ResultItem.ReturnCode), lea.ResultItem.LogMessage, lea.ResultItem);
        }

        /// <summary>
        /// Errors, warnings and critical events each map to their matching *ToUI method, which logs
        /// the message again at that severity through SendToUI before raising it on logEventSndr.
        /// </summary>
        private void OnError(object sender, LoggerEventArgs lea) {
            ErrorToUI(Convert.ToInt32(lea.ResultItem.ReturnCode), lea.ResultItem.LogMessage, lea.ResultItem);
        }

        private void OnWarning(object sender, LoggerEventArgs lea) {
            WarningToUI(Convert.ToInt32(lea.ResultItem.ReturnCode), lea.ResultItem.LogMessage, lea.ResultItem);
        }

        private void OnCritical(object sender, LoggerEventArgs lea) {
            CriticalToUI(Convert.ToInt32(lea.ResultItem.ReturnCode), lea.ResultItem.LogMessage, lea.ResultItem);
        }

        /// <summary>
        /// Copies the sender's percentage onto ResultItem first, so the next SendToUI call reports
        /// the same progress, then forwards the event unchanged.
        /// </summary>
        private void OnPercentageUpdate(object sender, LoggerEventArgs e) {
            ResultItem.PercentComplete = e.ResultItem.PercentComplete;
            logEventSndr.OnPercentageUpdate(e);
        }



        /// <summary>
        /// The web host delivers the parsed request in ResultItem.Data; the direct cast throws
        /// InvalidCastException if Data holds anything other than a JsonRequest.
        /// </summary>
        public void OnReply(object sender, LoggerEventArgs e) {
            JsonRequest rcvMessage = (JsonRequest)e.ResultItem.Data;
            ActionRequest(rcvMessage);
        }

        /*
         * Outgoing result sent to UI.**/

        public void ResultToUI(int returnCode, string messageToSend, LogItem SentResultItem = null) {
            // The five *ToUI methods differ only in the severity label they hand to SendToUI;
            // passing null for the item makes SendToUI wrap the text in a new MessageNotify
            // instead of using an existing item.
            SendToUI("Result", returnCode, messageToSend, SentResultItem);
        }

        /*
         * Outgoing notification sent to UI.**/

        public void NotifyToUI(int returnCode, string messageToSend, LogItem SentResultItem = null) {
            SendToUI("Notify", returnCode, messageToSend, SentResultItem);
        }

        /*
         * Outgoing warning sent to UI.**/

        public void WarningToUI(int returnCode, string messageToSend, LogItem SentResultItem = null) {
            SendToUI("Warning", returnCode, messageToSend, SentResultItem);
        }

        /*
         * Outgoing error sent to UI.**/

        public void ErrorToUI(int returnCode, string messageToSend, LogItem SentResultItem = null) {
            SendToUI("Error", returnCode, messageToSend, SentResultItem);
        }

        /*
         * Outgoing critical message sent to UI.**/

        public void CriticalToUI(int returnCode, string messageToSend, LogItem SentResultItem = null) {
            SendToUI("Critical", returnCode, messageToSend, SentResultItem);
        }

        /*
         * Central method for all sending out data.*/

        private void SendToUI(string inComingSeverity, int returnCode, string messageToSend, LogItem SentResultItem) {
            // Defaults used when the item has no DataType: the type name stays NULL, which matches
            // no case in SetDataDisplayMessages, so the data is passed on untranslated.
            object dataOutList = null;
            Type typeOutList = null;
            string typeList = "NULL";

            // Without an item, the message text serves as the message ID and is translated for
            // display; with an item, that item becomes ResultItem and its data is translated only
            // when its DataType name is MessageNotify.
            if (SentResultItem == null) {
                dataOutList = new MessageNotify("Notify", messageToSend, GetTranslation(messageToSend));
                typeOutList = typeof(MessageNotify);
            } else {
                // Assigning here means the percentage passed to LogOut below comes from the
                // caller's item rather than from the progress reached before this call.
                ResultItem = SentResultItem;
                typeOutList = SentResultItem.DataType;
                if (typeOutList != null) typeList = typeOutList.Name;
                dataOutList = SetDataDisplayMessages(SentResultItem.Data, typeList);
            }

            // Each case logs at its severity, stores the returned item as ResultItem and raises
            // the matching event on logEventSndr; any label not listed, including a misspelt one,
            // is sent as Notify.
            switch (inComingSeverity) {
                case "Critical":
                    ResultItem = LogOut.Critical(returnCode, messageToSend, dataOutList, typeOutList, ResultItem.PercentComplete);
                    logEventSndr.OnCritical(new LoggerEventArgs(ResultItem));
                    break;
                case "Error":
                    ResultItem = LogOut.Error(returnCode, messageToSend, dataOutList, typeOutList, ResultItem.PercentComplete);
                    logEventSndr.OnError(new LoggerEventArgs(ResultItem));
                    break;
                case "Warning":
                    ResultItem = LogOut.Warn(returnCode, messageToSend, dataOutList, typeOutList, ResultItem.PercentComplete);
                    logEventSndr.OnWarning(new LoggerEventArgs(ResultItem));
                    break;
                case "Result":
                    ResultItem = LogOut.Normal(returnCode, messageToSend, dataOutList, typeOutList, ResultItem.PercentComplete);
                    logEventSndr.OnResult(new LoggerEventArgs(ResultItem));
                    break;
                case "Notify":
                default:
                    ResultItem = LogOut.Notify(returnCode, messageToSend, dataOutList, typeOutList, ResultItem.PercentComplete);
                    logEventSndr.OnNotify(new LoggerEventArgs(ResultItem));
                    break;
            }
        }

        /*
         * Gets the translated value from the resource file.*/

        internal string GetTranslation(string messageID) {
            return TranslationManager.GetDisplayMessage(messageID);
        }


        /*
         * Sets the translated display texts on the outgoing data.*/

        internal object SetDataDisplayMessages(object inComingData, string inComingType) {
            // Changes the object in place and returns the same reference; only MessageNotify data
            // is altered, every other type passes through untouched.
            object returnObject = inComingData;
            switch (inComingType) {
                case "MessageNotify":
                    MessageNotify myMessageData = (MessageNotify)returnObject;
                    // The message ID and each display label are treated as resource keys and
                    // replaced by their translated text, so labels set here must be keys, not
                    // finished text.
                    myMessageData.DisplayMessage = GetTranslation(myMessageData.MessageID);
                    for(int i=0; i < myMessageData.DisplayData.UiDisplayData.Count; i++) {
                        myMessageData.DisplayData.UiDisplayData[i].Label = GetTranslation(myMessageData.DisplayData.UiDisplayData[i].Label);
                    }
                    break;
            }
            return returnObject;
        }

        public IDeviceList DeviceList {

            // Reads and writes the collection held by the DirectorData singleton, so the list
            // lives in shared state rather than in this instance, and clearing it here clears it
            // for every reader.
            get { return DirectorData.GetInstance().DeviceCollection; }

            set {
                DirectorData.GetInstance().DeviceCollection = value;
            }
        }

        /// <summary>
        /// Collects file versions for the director, the UI executable and a fixed list of
        /// libraries, then sends them together as one JSON string in a Result event.
        /// </summary>
        public void SendApplicationVersion() {

            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering SendApplicationVersion()");
            LogItem outComing = new LogItem();
            // Each CheckAndLogVersion call adds to and returns this same object. File names are
            // relative, so they resolve against the process's current directory; only the UI path
            // is built from the UILocation setting.
            AppVersion appVersions = new AppVersion();
            //Director
            appVersions = CheckAndLogVersion("VALNOREN.exe", appVersions);
            //UI
            appVersions = CheckAndLogVersion(ConfigManager.GetAppSettings("UILocation") + "\\" + DNAConstants.UI_EXE, appVersions);
            //IXVEVO.Vision.Dirctr.DNA.RestSvr.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.Dirctr.DNA.RestSvr.dll", appVersions);
            //IXVEVO.Vision.Dirctr.DNA.DBHndl.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.Dirctr.DNA.DBHndl.dll", appVersions);
            //IXVEVO.Vision.HW.Cntrl.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.HW.Cntrl.dll", appVersions);
            //IXVEVO.Vision.HW.Cntrl.Dock.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.HW.Cntrl.Dock.dll", appVersions);
            //IXVEVO.Vision.HW.Cntrl.IDE.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.HW.Cntrl.IDE.dll", appVersions);
            //IXVEVO.Vision.HW.Cntrl.Video.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.HW.Cntrl.Video.dll", appVersions);
            //IXVEVO.Vision.HW.Detect.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.HW.Detect.dll", appVersions);
            //IXVEVO.Vision.HW.Devices.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.HW.Devices.dll", appVersions);
            //IXVEVO.Vision.HW.Devices.Dock.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.HW.Devices.Dock.dll", appVersions);
            //IXVEVO.Vision.HW.Devices.Storage.Sata.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.HW.Devices.Storage.Sata.dll", appVersions);
            //IXVEVO.Vision.HW.Devices.Video.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.HW.Devices.Video.dll", appVersions);
            //IXVEVO.Vision.HW.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.HW.dll", appVersions);
            //IXVEVO.Vision.HW.PCim.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.HW.PCim.dll", appVersions);
            //IXVEVO.Vision.HW.SetupDI.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.HW.SetupDI.dll", appVersions);
            //IXVEVO.Vision.MgrAct.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.MgrAct.dll", appVersions);
            //IXVEVO.Vision.MgrInf.DBCom.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.MgrInf.DBCom.dll", appVersions);
            // IXVEVO.Vision.MgrInf.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.MgrInf.dll", appVersions);
            // IXVEVO.Vision.MgrInf.PDB.SqLite.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.MgrInf.PDB.SqLite.dll", appVersions);
            // IXVEVO.Vision.MgrSol.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.MgrSol.dll", appVersions);
            // IXVEVO.Vision.Models.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.Models.dll", appVersions);
            // IXVEVO.Vision.Utils.EnDeCyt.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.Utils.EnDeCyt.dll", appVersions);
            // IXVEVO.Vision.Utils.Excptns.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.Utils.Excptns.dll", appVersions);
            // IXVEVO.Vision.Utils.FWFlash.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.Utils.FWFlash.dll", appVersions);
            // IXVEVO.Vision.Utils.Logging.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.Utils.Logging.dll", appVersions);
            // IXVEVO.Vision.Utils.MgrCnfg.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.Utils.MgrCnfg.dll", appVersions);
            // IXVEVO.Vision.Utils.MgrFile.dll
            appVersions = CheckAndLogVersion("IXVEVO.Vision.Utils.MgrFile.dll", appVersions);
            // VALNOREN.dll
            appVersions = CheckAndLogVersion("VALNOREN.dll", appVersions);

            // The return code is stored as a string on the item, while the log call below passes
            // the same sum as an int.
            outComing.ReturnCode = (500000 + RtnCDnaDir.Code + 555).ToString(); // Response 
            outComing.LogMessage = "Sending Version";
            // Data holds the serialized JSON text, and DataType names AppVersion as the shape of
            // that text for the receiver.
            outComing.Data = JsonConvert.SerializeObject(appVersions);
            outComing.DataType = typeof(AppVersion);

            // The response is raised directly on logEventSndr instead of going through SendToUI,
            // so no translation is applied and ResultItem is not replaced.
            LogOut.Normal(500000 + RtnCDnaDir.Code + 555, outComing.LogMessage, outComing.Data, outComing.DataType);
            logEventSndr.OnResult(new LoggerEventArgs(outComing));
        }


        /*
        * Gets the file information and adds too the collection of versions.
        * @fileName: File to determine version and update.*/

        private AppVersion CheckAndLogVersion(string fileName, AppVersion inComing) {
            // FillItemVersion sets no version parts for a missing file; only items whose first
            // part is non-zero are added and logged, which also drops a file whose major version
            // is 0.
            ItemVersion itemV = FillItemVersion(fileName);
            if (itemV.Version_First != 0) {
                inComing.Add(itemV);
                LogOut.Normal(500000 + RtnCDnaDir.Code + 554, string.Format("{0} version: {1}.{2}.{3}", itemV.ItemName, itemV.Version_First, itemV.Version_Second, itemV.Version_Third));
            }
            return inComing;
        }

        /*
        * Gets the file information and updates it.
        * @fileName: File to determine version and update.*/

        private ItemVersion FillItemVersion(string fileName) {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering FillItemVersion()");
            ItemVersion returnItem = new ItemVersion();
            returnItem.ItemName = fileName;
            if (File.Exists(fileName)) {
                string[] verStringVals = FileVersionInfo.GetVersionInfo(fileName).FileVersion.Split('.');
                if (verStringVals.Length > 0) {
                    returnItem.Version_First = Convert.ToInt32(verStringVals[0]);
                    if (verStringVals.Length > 1) {
                        returnItem.Version_Second = Convert.ToInt32(verStringVals[1]);
                        if (verStringVals.Length > 2) {
                            returnItem.Version_Third = Convert.ToInt32(verStringVals[2]);
                        }
                    }
                }
            }
            return returnItem;
        }


        /*
         * Pass in the JSON Request filled out for the requested action.
         * Calls all the correct loops for the solutions, discovery etc*/
        public void ActionRequest(JsonRequest inComingJsonRequest) {

            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering ActionRequest()");

            // Branches are tested in order: the first three match a lowercased substring, the rest
            // need an exact, case-sensitive action. Solution: Discovery-ALL also contains
            // solution: once lowercased, so it is excluded here and reaches the Rescan branch
            // further down.
            if (inComingJsonRequest.Action.ToLower().Contains("solution:") && inComingJsonRequest.Action != "Solution: Discovery-ALL") {

                // A solution runs only for a device found in DeviceList by instance ID, and only
                // when GetSolution returns an action with a SolutionName; otherwise nothing is run
                // and no message is sent.
                int DeviceIndex = DeviceList.FindIndexByDeviceInstanceID(inComingJsonRequest.InstanceID);
                if (DeviceIndex != -1) {
                    SolutionAction solution = DirectorData.GetInstance().SolutionHdlr.GetSolution(inComingJsonRequest.InstanceID,
                        inComingJsonRequest.Action, inComingJsonRequest.Parameters);
                    if (solution.SolutionName != null) {
                        LogOut.Notify(700000 + RtnCDnaDir.Code + 22, "SolutionStarted");
                        DirectorData.GetInstance().SolutionHdlr.RunSolutionForDevice((IDeviceItem)DeviceList[DeviceIndex], solution);
                    }
                } else if (inComingJsonRequest.InstanceID == "Computer") { // Re-scan percent from UI
                    // For the Computer instance ID only the detector scan runs, with offset 1 and
                    // range 100; its returned list is not stored and the rest of the Rescan
                    // sequence is skipped.
                    DirectorData.GetInstance().Detector.ScanDevicesAndAssignTypes(1, 100.0);
                }


            } else if (inComingJsonRequest.Action.ToLower().Contains("save_logfiles")) {
                SaveCustomerLogs();
            } else if (inComingJsonRequest.Action.ToLower().Contains("response:")) {
                // Interaction/solution is complete pass response to Solution 
                DirectorData.GetInstance().SolutionHdlr.GetUIResponse(inComingJsonRequest);

            } else if (inComingJsonRequest.Action == "exit") {
                // Reuses the current ResultItem with its message set to exit and raises it as a
                // Result; no other shutdown work happens in this method.
                ResultItem.LogMessage = "exit";
                logEventSndr.OnResult(new LoggerEventArgs(ResultItem));
            } else if (inComingJsonRequest.Action == "initialize") {
                Initialize();
            } else if (inComingJsonRequest.Action == "rescan") {
                Rescan();
            } else if (inComingJsonRequest.Action == "appversion") {
                SendApplicationVersion();
            } else if (inComingJsonRequest.Action == "Solution: Discovery-ALL") {
                Rescan();
            } else if (inComingJsonRequest.Action == "primary_device") {
                // The value stored here is replaced during the next rescan, because
                // SetPrimaryInstanceIDByType clears primaryInstanceID before searching for a dock.
                primaryInstanceID = inComingJsonRequest.InstanceID;
            }

        }

        /*
         * Saves off customer logs to a file in Documents.
         * */

        private void SaveCustomerLogs() {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering SaveCustomerLogs()");
            bool success = false;
            // The destination is VALNOREN.LOG in the user's Documents folder; the current log is
            // copied there first and rotated logs are appended after it.
            string logFileName =  LogOut.GetLogFileName();
            string NewLogFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VALNOREN.LOG");

            // If the current log is missing, only an error is logged: success stays false and
            // nothing is thrown, so neither message box below is sent to the UI.
            try {
                // Check if the file name actually exists if it does not then there is nothing to save off
                if (!File.Exists(logFileName)) {
                    // File doesn't exist lets send off a debug error message             
                    LogOut.Error(900000, "SAVE LOG ERROR: Could not find Logfile. looking for file at " + logFileName);
                } else {
                    if (File.Exists(logFileName)) {

                        // Clean up the existing log directory
                        string folderPathName = Path.GetDirectoryName(logFileName);
                        string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(logFileName);

                        //Cleanup existing VALNOREN.LOG file
                        if (File.Exists(NewLogFileName)) {
                            File.Delete(NewLogFileName);
                        }
                        //copy current file into document folder
                        using (Stream source = File.OpenRead(logFileName))
                        using (Stream destination = new FileStream(NewLogFileName, FileMode.Create, FileAccess.Write, FileShare.None)) {
                            // FileShare.None on the destination keeps other processes from opening
                            // the copy while it is written.
                            source.CopyTo(destination);
                        }

                        //Older logs add to current log file
                        using (Stream des = new FileStream(NewLogFileName, FileMode.Append, FileAccess.Write, FileShare.None)) {
                            // Rotated logs are appended in ascending number after the current log:
                            // for a log named App.log, the loop looks in the same folder for
                            // App1.LOG through App49.LOG and skips numbers that do not exist.
                            string oldfile = string.Empty;
                            for (int i = 1; i < 50; i++) {
                                oldfile = fileNameWithoutExtension + i.ToString() + ".LOG";
                                string logSource = Path.Combine(folderPathName, oldfile);
                                if (File.Exists(logSource)) {
                                    using (Stream source = File.OpenRead(logSource)) {
                                        source.CopyTo(des);
                                    }
                                }
                            }
                        }

                        success = true;
                    }
                }

            }
            catch(Exception e) {
                // Any failure ends the copy at that point; the error is logged and a translated
                // failure message box naming the destination file is sent.
                LogOut.Error(900000, "SAVE LOG ERROR: Failed Save Customer logs process. Error: " + e.GetBaseException().ToString() + " : " + e.Message);
                string resultMess = string.Format(TranslationManager.GetDisplayMessage("Info_Error_Log_Failed_Save"), NewLogFileName);
                ResultItem = LogOut.Notify(700000 + RtnCDnaDir.Code + 2, resultMess, SetOKMessageBoxForUIFromDirector(resultMess, "response:OK"), typeof(MessageNotify));
                OnNotify(this, new LoggerEventArgs(ResultItem));
            }
            // On success a translated message box naming the destination is sent; both boxes go
            // through OnNotify, which forwards them to NotifyToUI.
            if (success) {
                string resultMess = string.Format(TranslationManager.GetDisplayMessage("Info_Message_Log_Saved"), NewLogFileName);
                ResultItem = LogOut.Notify(700000 + RtnCDnaDir.Code + 2, resultMess, SetOKMessageBoxForUIFromDirector(resultMess, "response:OK"), typeof(MessageNotify));
                OnNotify(this, new LoggerEventArgs(ResultItem));
                LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Exiting SaveCustomerLogs()");
            }
        }

        /// <summary>
        /// Builds a one-button prompt with NotificationType SolutionWaitingUI, the given text as
        /// both display message and message ID, and a button whose action name is okResponseText;
        /// SaveCustomerLogs passes response:OK, the prefix ActionRequest routes to GetUIResponse.
        /// </summary>
        private MessageNotify SetOKMessageBoxForUIFromDirector(string messageToSendToUI, string okResponseText) {

            MessageNotify outMessageNotify = new MessageNotify {
                NotificationType = "SolutionWaitingUI",
                DisplayMessage = messageToSendToUI,
                MessageID = messageToSendToUI
            };

            UIDisplayData messageBoxActions = new UIDisplayData();
            DisplayData okResponse = new DisplayData();
            okResponse.ActionName = okResponseText;
            okResponse.Label = TranslationManager.GetDisplayMessage("Info_OK");
            okResponse.Type = "button";
            messageBoxActions.UiDisplayData.Add(okResponse);
            outMessageNotify.DisplayData = messageBoxActions;
            return outMessageNotify;
        }

        /*
         * Initializes the DeviceCollection, Gets DBHandler ready for use and Attempt to detect
         * What things are in the collection already..
         **/

        public void Initialize(bool allDevices = false) {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering Initialize()");
            // Order: permission state, progress reset, empty DeviceList, database update, then a
            // full Rescan that starts from the progress already reached and spans the full range
            // of 100.
            GetAppPermissionState();

            // Sets progress to 0.001 of 100; Rescan below receives ResultItem.PercentComplete from
            // this call as its offset.
            ResultItem = LogOut.SetUpdatePercentage(0.001, 100, 100);
            NotifyToUI(700000 + RtnCDnaDir.Code + 1, "Starting Initialize.");
            DeviceList.Clear();
            RunUpdate();
            Rescan(allDevices, ResultItem.PercentComplete, 100);
            NotifyToUI(700000 + RtnCDnaDir.Code + 2, "Initialization completed.");
        }
        /// <summary>
        /// This function checks for updates for DB and starts the migration
        /// </summary>
        private bool RunUpdate() {
            // The database is migrated only when checkUpdate reports an update; the Update
            // complete notification is sent either way, and the result is UpdateDB's return value
            // or false.
            bool doUpdate = false;
            if (DirectorData.GetInstance().DbUpdater.checkUpdate()) {
                doUpdate = DirectorData.GetInstance().DbUpdater.UpdateDB(true);
            }
            NotifyToUI(700000 + RtnCDnaDir.Code, "Update complete.");
            return doUpdate;
        }

        /*
         * Sometimes we need to post the 100 progress up when we need a reliable way to get it.*/
        internal void EndProgress(double updateRange) {
            // Only a call covering the whole range forces 100; nested steps get fractions such as
            // 20 or 55 and leave progress where their loops ended. The comparison is exact, so a
            // range such as 99.999 does not end at 100.
            if (updateRange == 100) {
                ResultItem = LogOut.SetUpdatePercentage(100, 100, 100);
            }
        }

        /*
         * Tells the device collection to set its data based on where the scanner detected devices.
         * This can be called if the user has plugged in new devices and we need to rescan the system.
         * Starts sending progress info.**/

        public void Rescan(bool allDevices = false, double percentageOffset = 0.001, double updateRange = 100) {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering Rescan()");
            // DeviceList is emptied and DeviceScanList is replaced by a fresh detector scan; each
            // later step reads and mutates DeviceScanList, so the order below must be kept.
            DeviceList.Clear();
            NotifyToUI(700000 + RtnCDnaDir.Code, "rescan");
            // Shares of updateRange: scan 20%, USB paths 5%, port IDs 5%, first UI send 5%,
            // classification and solutions 55%, health check 10%. With updateRange 100 the
            // checkpoints set between steps are 25, 30, 35 and 90, and EndProgress closes at 100.
            DirectorData.GetInstance().DeviceScanList = DirectorData.GetInstance().Detector.ScanDevicesAndAssignTypes(percentageOffset, updateRange * 0.20);
            SetAllUSBPaths(DirectorData.GetInstance().DeviceScanList, ResultItem.PercentComplete, updateRange * 0.05);
            // Each checkpoint is the sum of the shares finished so far; percentageOffset is not
            // added, so the steps resume from these fixed points.
            ResultItem = LogOut.SetUpdatePercentage((updateRange * 0.20) + (updateRange * 0.05), 100, 100); // Update to next
            SetAllPortIDsFromPrimaryDevice(DirectorData.GetInstance().DeviceScanList, allDevices, ResultItem.PercentComplete, updateRange * 0.05);
            ResultItem = LogOut.SetUpdatePercentage((updateRange * 0.20) + (updateRange * 0.05) + (updateRange * 0.05), 100, 100); // Update to next
            InitialDataToUI(DirectorData.GetInstance().DeviceScanList, ResultItem.PercentComplete, updateRange * 0.05);
            ResultItem = LogOut.SetUpdatePercentage((updateRange * 0.20) + (updateRange * 0.05) + (updateRange * 0.05) + (updateRange * 0.05), 100, 100); // Update to next
            // This step rebuilds DeviceList from the scan list, so RunIntialHealthCheck below
            // works on the classified, typed device items rather than on the raw scan.
            FillDirectorSpecificDeviceData(allDevices, ResultItem.PercentComplete, updateRange * 0.55);
            ResultItem = LogOut.SetUpdatePercentage((updateRange * 0.20) + (updateRange * 0.05) + (updateRange * 0.05) + (updateRange * 0.05) + (updateRange * 0.55), 100, 100); // Update to next
            RunIntialHealthCheck(DeviceList, ResultItem.PercentComplete, updateRange * 0.10);
            EndProgress(updateRange);
        }

        /*
         * Populates the UI with the information from the scan 
         * Takes a full list of devices from a scan to send out to the UI.
         * @inComingList - the list of information from the scan.
         * @percentageOffset - The total percentage we have already cleared when we start this function.
         * @updateRange - How much we are returning in this function.
         */
        private void InitialDataToUI(IDeviceList inComingList, double percentageOffset = 0.001, double updateRange = 100) {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering InitialDataToUI()");
            // The item passed is the current ResultItem, so this notice carries the progress
            // already reached.
            NotifyToUI(700000 + RtnCDnaDir.Code, "Sending initial device information to the UI for rendering.", ResultItem);
            int cnt = 0;
            string sendResultMessage = string.Empty;

            foreach (IDeviceItem device in inComingList) {
                cnt++;
                // Progress advances once per device, using the device count as total with this
                // step's range and offset.
                ResultItem = LogOut.SetUpdatePercentage(cnt, inComingList.Count, updateRange, percentageOffset);
                // Every scanned device gets a fresh LoggerEventSvc wired to this director before
                // it sends its current state, so events it raises afterwards flow into the
                // director's handlers.
                device.LogEventSender = new LoggerEventSvc();
                device.LogEventSender.Result += OnResult;
                device.LogEventSender.Notify += OnNotify;
                device.LogEventSender.Error += OnError;
                device.LogEventSender.Warning += OnWarning;
                device.LogEventSender.PercentageUpdate += OnPercentageUpdate;
                device.SendResultOut(ResultItem);
                LogOut.Dbg1(800000 + RtnCDnaDir.Code, String.Format("Sending to UI, Device Name:{0}, Device Model:{1}, DeviceID:{2}, at Port:{3}, ConnectionID:{4}, USBPath:{5}, Type:{6}", device.Name, device.GetProperty("Model"), device.DeviceID, device.PortID, device.ConnectionPort, device.UsbPath, device.Type));
                // Only the log line depends on PortID; SendResultOut above has already run for
                // every device, with or without a port. An empty DeviceID is logged as
                // DNAConstants.EMPTY_DEVICE.
                if (device.PortID != string.Empty) { // removes undefined Ports from filling the UI
                    if (device.DeviceID == string.Empty) {
                        LogOut.Normal(500000 + RtnCDnaDir.Code, String.Format("Filling UI port:{0}, with Type:{1}, Full DeviceID:{2}\\{3}", device.PortID, device.Type, DNAConstants.EMPTY_DEVICE, device.DeviceInstanceID));
                    } else {
                        LogOut.Normal(500000 + RtnCDnaDir.Code, String.Format("Filling UI port:{0}, with Type:{1}, Full DeviceID:{2}\\{3}", device.PortID, device.Type, device.DeviceID, device.DeviceInstanceID));
                    }
                }
            }
            // wakes up the UI send after this point.
            NotifyToUI(700000 + RtnCDnaDir.Code + 3, "show");
            EndProgress(updateRange);
        }

        /*
         * Fills the director specific device data: containment list, viewable list and solutions.
         * @percentageOffset - The total percentage we have already cleared when we start this function.
         * @updateRange - How much we are returning in this function.
         */

        private void FillDirectorSpecificDeviceData(bool allDevices, double percentageOffset = 0.001, double updateRange = 100) {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering FillDirectorSpecificDeviceData()");
            // Each of the three calls gets a third of updateRange: with 55 from Rescan that is
            // about 18.33 each, and each starts from the progress the previous one reached.
            int numTasks = 3; //if we add tasks this value needs to increase
            // Tasks: Call DB to get it; assign to DeviceList; fill with solutions.
            SetDevicesToContain(allDevices, ResultItem.PercentComplete, updateRange / numTasks);
            NotifyToUI(700000 + RtnCDnaDir.Code + 4, "Database request complete.");
            FillDeviceListByType(ResultItem.PercentComplete, updateRange / numTasks);
            NotifyToUI(700000 + RtnCDnaDir.Code + 5, "Viewable list created.");
            FillDeviceSolutions(ResultItem.PercentComplete, updateRange / numTasks);
            NotifyToUI(700000 + RtnCDnaDir.Code + 6, "Solutions Added.");
            EndProgress(updateRange);
        }

        /// <summary>
        /// Read each item in the device list and gets the device solution from
        ///  the database and place it on the device object.
        /// </summary>
        public void FillDeviceSolutions(double percentageOffset = 0.001, double updateRange = 100) {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering FillDeviceSolutions()");
            NotifyToUI(700000 + RtnCDnaDir.Code, "Filling solutions for devices.", ResultItem);
            int cnt = 0;
            int i = 0;
            // Solutions end up on each device as a JSON string property named Solutions, declared
            // with type string.
            IList<UISolution> solutionCol = new List<UISolution>();
            for(; i < DeviceList.Count; i++) {
                cnt++;
                ResultItem = LogOut.SetUpdatePercentage(cnt, DeviceList.Count, updateRange, percentageOffset);
                LogOut.Dbg2(800000 + RtnCDnaDir.Code, String.Format("Device {0} is Type {1} from manufacturer {2}", ((IDeviceItem)DeviceList[i]).PNPDeviceID, ((IDeviceItem)DeviceList[i]).Type, ((IDeviceItem)DeviceList[i]).GetProperty("Manufacturer")));
                solutionCol = DirectorData.GetInstance().SolutionHdlr.FillSolutionsForDevice((IDeviceItem)DeviceList[i]);
                // Any solution whose SolutionID is 1005 is removed before storing, so it appears
                // neither in the Solutions property nor in the count sent to the UI.
                solutionCol = TempKillOutDeviceScan(solutionCol);
                ((IDeviceItem)DeviceList[i]).SetProperty("Solutions", JsonConvert.SerializeObject(solutionCol), "string");
                // The translated Info_Solutions_Added_Device text is a format string that receives
                // the solution count as {0} and the device name as {1}.
                NotifyToUI(700000 + RtnCDnaDir.Code + 7, String.Format(GetTranslation(TRStrings.Info_Solutions_Added_Device), solutionCol.Count, ((IDeviceItem)DeviceList[i]).Name));
            }
            EndProgress(updateRange);
        }
        /// <summary>
        /// Returns a new list holding every input solution except those with SolutionID 1005; the
        /// list passed in is not changed.
        /// </summary>
        private IList<UISolution> TempKillOutDeviceScan(IList<UISolution> inComing) {
            IList<UISolution> filtered = new List<UISolution>();
            foreach (UISolution item in inComing) {
                if(item.SolutionID != 1005) {
                    filtered.Add(item);
                }
            }
            return filtered;
        }

        /*
         * Tells each device to update its health and the associated sub devices.
         * Requests the sub devices extra information from WMI. 
         * @inComingList - full list of devices from a scan.
         * @percentageOffset - The total percentage we have already cleared when we start this function.
         * @updateRange - How much we are returning in this function.*/

        public void RunIntialHealthCheck(IDeviceList inComingList, double percentageOffset = 0.001, double updateRange = 100) {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering RunIntialHealthCheck()");
            NotifyToUI(700000 + RtnCDnaDir.Code, "Requesting updated health status from Windows.", ResultItem);
            int cnt = 0;
            double currentPercent = 0;
            bool isSubItem = false;
            // The detector refreshes CIM data for the whole list first, and the list it returns
            // replaces the parameter for the loop.
            inComingList = DirectorData.GetInstance().Detector.UpdateCIMDataFromPNPEntity(inComingList);
            foreach (DeviceItem device in inComingList) {
                // A device with any SubItemOf value, such as the Dock mark set in
                // AddDockToDeviceList, gets no check unless its own type is Dock; the counter
                // still advances so the progress total stays right.
                isSubItem = device.SubItemOf != string.Empty;
                cnt++;
                currentPercent = ResultItem.PercentComplete;
                // A dock is given the full device list as ConfigCheckList and then asked for its
                // properties; no HealthStatus call is made for it.
                if (device.Type == "Dock") {
                    ResultItem = device.ResultItem;
                    // The device's result item becomes ResultItem with the director's current
                    // percentage written onto it, so output from the device continues from that
                    // progress.
                    ResultItem.PercentComplete = currentPercent;
                    ((IDockItem)device).ConfigCheckList = inComingList;
                    ((IDockItem)device).GetDeviceProperties();
                    ResultItem = LogOut.SetUpdatePercentage(cnt, inComingList.Count, updateRange, percentageOffset);
                } else if (!isSubItem) {
                    ResultItem = device.ResultItem;
                    ResultItem.PercentComplete = currentPercent;
                    // Top-level devices other than docks update their health and then send their
                    // own result item out.
                    device.HealthStatus();
                    device.SendResultOut(device.ResultItem);
                    ResultItem = LogOut.SetUpdatePercentage(cnt, inComingList.Count, updateRange, percentageOffset);
                }
            }
            EndProgress(updateRange);
        }


        /*
        * Tells each device to update its start their own USB path from the scan results.
        * @inComingList - full list of devices from a scan.
        * @percentageOffset - The total percentage we have already cleared when we start this function.
        * @updateRange - How much we are returning in this function.*/
        private void SetAllUSBPaths(IDeviceList inComingList, double percentageOffset = 0.001, double updateRange = 100) {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entered SetAllUSBPaths()");
            // The item passed is the current ResultItem, so this notice carries the progress
            // already reached.
            NotifyToUI(700000 + RtnCDnaDir.Code, "Setting USB Paths on Devices.", ResultItem);
            int i = 0;
            int cnt = 0;
            for (; i < inComingList.Count; i++) {
                cnt++;
                LogOut.Dbg2(800000 + RtnCDnaDir.Code, String.Format("Device:{0}, - Address:{1}", ((IDeviceItem)inComingList[i]).Name, ((IDeviceItem)inComingList[i]).DeviceProperties.GetValueByName("Address")));
                ResultItem = LogOut.SetUpdatePercentage(cnt, inComingList.Count, updateRange, percentageOffset);
                ((IDeviceItem)inComingList[i]).UsbPath = GetUSBAddressPath((IDeviceItem)inComingList[i]);
                // Passing null makes SendToUI wrap this text in a new MessageNotify instead of
                // reusing ResultItem.
                NotifyToUI(700000 + RtnCDnaDir.Code + 8, String.Format("Device:{0}, has USB path {1}", ((IDeviceItem)inComingList[i]).Name, ((IDeviceItem)inComingList[i]).UsbPath), null);

            }
            EndProgress(updateRange);
        }

        /*
         * This function is to populate PortIDs of devices and create a new device item list
         * that contains ports and devices in a way we can use to populate data to the UI
         * @inComingList - complete device list from observation
         */
        private void SetAllPortIDsFromPrimaryDevice(IDeviceList inComingList, bool skipFastPortSetup, double percentageOffset = 0.001, double updateRange = 100) {

            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entered SetAllPortIDsFromPrimaryDevice()");
            NotifyToUI(700000 + RtnCDnaDir.Code, "Setting all portIDs for Devices Connected to the primary device.", ResultItem);

            int i = 0;
            int cnt = 0;
            IList<PortItem> dockPortsList = new List<PortItem>();
            // Only the first device of type Dock in the scan list becomes primary; without one,
            // primaryInstanceID is empty and the whole port setup is skipped, leaving only
            // EndProgress.
            SetPrimaryInstanceIDByType(ref inComingList, "Dock");  // set property to computer of DD, primary to devicelist
            if (primaryInstanceID != string.Empty) {
                LogOut.Dbg2(800000 + RtnCDnaDir.Code, String.Format("primaryInstanceID={0}", primaryInstanceID));
                int dockIndex = inComingList.FindIndexByDeviceInstanceID(primaryInstanceID);
                if (dockIndex != -1) {
                    // A dock whose DeviceID has a code name in DockData is replaced in the list by
                    // a configured DockItem; an unknown one is only warned about, and port setup
                    // continues with the item as scanned.
                    string dockCodeNameFromDB = DockData.GetDockCodeNameFromID(inComingList[dockIndex].DeviceID);
                    if(dockCodeNameFromDB != string.Empty) {
                        LogOut.Dbg2(800000 + RtnCDnaDir.Code, String.Format("Found dock in list at {0} with CodeName:{1}", dockIndex, dockCodeNameFromDB));
                        UpdateDockInList((IDeviceItem)inComingList[dockIndex], ref inComingList, dockCodeNameFromDB);
                    } else {
                        LogOut.Warn(600000 + RtnCDnaDir.Code, String.Format("Device:{0}, is not a discovery point for the application.", inComingList[dockIndex].DeviceID));
                    }
                    // The port list comes from the database for this dock, may be extended from
                    // portlist.ini, and is attached to the dock before connection IDs are set.
                    dockPortsList = DBHandler.GetDevicePortsFromDB((IDeviceItem)inComingList[dockIndex]);
                    dockPortsList = AppendToPortListForTest(dockPortsList);
                    LogOut.Dbg2(800000 + RtnCDnaDir.Code, String.Format("port Item count is {0}", dockPortsList.Count));
                    ((IDockItem)inComingList[dockIndex]).PortList = dockPortsList;
                    inComingList = PortHandler.SetAllDeviceConnectionIDs(dockIndex, inComingList);
                    int[] dockHubIndexes = new int[0];
                    // Hub indexes are found from database data for the dock and sorted ascending
                    // by PortHandler; each hub then sets the port IDs of the devices behind it,
                    // and an index of -1 is skipped with a warning.
                    PortHandler.GetDatabaseHubsFromDock(dockIndex, inComingList, ref dockHubIndexes);
                    dockHubIndexes = PortHandler.SortTheHubIndexListInAscendingOrder(dockHubIndexes, inComingList);
                    foreach (int hubIndex in dockHubIndexes) {
                        cnt++;
                        // Progress for this loop uses the port count as total and half of
                        // updateRange; the device loop below uses the other half, both from the
                        // same offset.
                        LogOut.SetUpdatePercentage(cnt, dockPortsList.Count, updateRange / 2, percentageOffset);
                        if (hubIndex != -1) {
                            inComingList = PortHandler.SetPortIDsConnectedToHub(hubIndex, dockIndex, inComingList);
                        } else {
                            LogOut.Warn(600000 + RtnCDnaDir.Code, "Hub index not found. Bypass.");
                        }
                    }
                    // Each port whose name equals some device's PortID has its name cleared, so
                    // after the loop the names left are ports no device claimed; that list is what
                    // AddEmptyPortsToList receives.
                    i = 0;
                    cnt = 0;
                    for (; i < inComingList.Count; i++) {
                        cnt++;
                        LogOut.SetUpdatePercentage(cnt, inComingList.Count, updateRange / 2, percentageOffset);
                        dockPortsList = CreateListOfEmptyPortIDs(dockPortsList, ((IDeviceItem)inComingList[i]).PortID);
                    }
                    inComingList = PortHandler.AddEmptyPortsToList(dockIndex, inComingList, dockPortsList);
                }
            }
            EndProgress(updateRange);

        }

        private IList<PortItem> AppendToPortListForTest(IList<PortItem> inComing) {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering AppendToPortListForTest()");
            // Runs only when portlist.ini exists in the current directory and the logger's system
            // severity is DbgLvl3; otherwise the list is returned as given.
            if (File.Exists("portlist.ini") && LogOut.SystemSeverityLevel() == LogSeverity.DbgLvl3) {
                LogOut.Normal(500000 + RtnCDnaDir.Code, "In TEST MODE. Appending to PortIds from file.");
                FileStream stream = new FileStream("portlist.ini", FileMode.Open, FileAccess.Read);
                if (stream != null) {
                    LogOut.Normal(500000 + RtnCDnaDir.Code, "portlist.ini found and open for reading.");
                    StreamReader myReader = new StreamReader(stream);
                    string inComingData = myReader.ReadToEnd();
                    string[] lineData = SplitLinesOutOfFile(inComingData);
                    int i = 0;
                    int portIndex = 0;
                    for (; i < lineData.Length; i++) { 
                        // Each line has the form name=value; for a line P1=HubA, every port named
                        // P1 gets HubA appended to its hub list. A line without exactly one equals
                        // sign, or naming no port, changes nothing.
                        string[] fixedLine = lineData[i].Split('=');
                        portIndex = 0;
                        for (; portIndex < inComing.Count; portIndex++) {
                            if (fixedLine[0] == inComing[portIndex].Name && fixedLine.Length == 2) {
                                inComing[portIndex].AppendToHubList(fixedLine[1]); // index 0 is the name this is the part we want
                                LogOut.Normal(500000 + RtnCDnaDir.Code, String.Format("portlist.ini: Modifying field {0}.", inComing[portIndex].Name));
                            }
                        }
                    }
                    myReader.Close();
                    stream.Close();
                }
            }
            return inComing;
        }

        /// <summary>
        /// Picks one separator for the whole text, preferring CRLF, then CR, then LF, so mixed text
        /// containing any CRLF is split on CRLF only; a trailing separator gives a final empty
        /// entry, which the caller skips because it has no equals sign.
        /// </summary>
        private string[] SplitLinesOutOfFile(string inComing) {
            string delimiter = "\n";
            if (inComing.Contains("\r\n"))
                delimiter = "\r\n";
            else if (inComing.Contains("\r"))
                delimiter = "\r";
            return inComing.Split(delimiter);
        }

        /*
        * Updates a dock in the DeviceCollection*/

        private void UpdateDockInList(IDeviceItem inComing, ref IDeviceList inComingList, string dockName) {

            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering UpdateDockInList()");
            // Finds the list slot by instance ID, builds a DockItem from the scanned item with the
            // given code name and database configuration, and copies it onto the existing element;
            // a missing instance ID only logs an error.
            int dockIndex = inComingList.FindIndexByDeviceInstanceID(inComing.DeviceInstanceID);
            if (dockIndex != -1) {
                LogOut.Dbg2(800000 + RtnCDnaDir.Code, String.Format("Updating Dock {0} in Full Scan List", inComing.PNPDeviceID));
                IDockItem dockItem = new DockItem((DeviceItem)inComing);
                dockItem.CodeName = dockName;
                FillDockConfiguration(dockItem, inComingList);
                ((IDeviceItem)inComingList[dockIndex]).Copy(dockItem);
            } else {
                LogOut.Error(900000 + RtnCDnaDir.Code, String.Format("Item {0} is not found in Device List!", inComing.PNPDeviceID));
            }
        }

        /* 
         * This function takes in a DeviceList where every plugged in device and assigns
         * all the known IXVEVO device to the directors dispaly list by type.
         * @percentageOffset - The total percentage we have already cleared when we start this function.
         * @updateRange - How much we are returning in this function.*/

        private void FillDeviceListByType(double percentageOffset = 0.001, double updateRange = 100) {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entered AssignDevicesByType");
            NotifyToUI(700000 + RtnCDnaDir.Code, "Setting device items types by DB categories.", ResultItem);
            // DeviceList is rebuilt from scratch: a scanned device is included when AllowedInList
            // accepts its DeviceID or it has a port ID, and its type then selects the Add method
            // and connection constant.
            DeviceList.Clear();
            int i = 0;
            int cnt = 0;
            bool containerDevice = false;
            // primaryIndex is -1 when primaryInstanceID is empty or no scanned device has it; it
            // is passed to CleanUpPortID and FinalizePortList.
            int primaryIndex = DirectorData.GetInstance().DeviceScanList.FindIndexByDeviceInstanceID(primaryInstanceID);
            for (; i < DirectorData.GetInstance().DeviceScanList.Count; i++) {
                cnt++;
                if (DirectorData.GetInstance().AllowedInList(DirectorData.GetInstance().DeviceScanList[i].DeviceID) || ((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i]).PortID != string.Empty) {
                    ResultItem = LogOut.SetUpdatePercentage(cnt, DirectorData.GetInstance().DeviceScanList.Count, updateRange, percentageOffset);
                    NotifyToUI(700000 + RtnCDnaDir.Code + 9, String.Format("Setting up: {0} as type {1}", DirectorData.GetInstance().DeviceScanList[i].DeviceID, ((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i]).Type));
                    // CleanUpPortID runs before the type switch, and the list it returns replaces
                    // the shared DeviceScanList.
                    DirectorData.GetInstance().DeviceScanList = PortHandler.CleanUpPortID(i, primaryIndex, DirectorData.GetInstance().DeviceScanList);
                    // Types not listed here, including a listed name with different casing, are
                    // skipped even when the device passed the filter above.
                    switch (((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i]).Type) {
                        case "All Type":
                            AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_NONE);
                            break;
                        case "Audio":
                            AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_NONE);
                            break;
                        case "Battery":
                            AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_BATTERY);
                            break;
                        case "BluetoothController":
                            AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_BLUETOOTH);
                            break;
                        case "BluetoothPort":
                            AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_NONE);
                            break;
                        case "Camera":
                            AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_CAMERA);
                            break;
                        case "Computer":
                            AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_ROOT);
                            break;
                        case "DisplayAdapter":
                            AddVideoToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], "DisplayAdapter", PortHandler.CONNECT_PCI);
                            break;
                        case "Dock":
                            // Seeing a Dock sets containerDevice, which decides after the loop
                            // whether FinalizePortList runs.
                            containerDevice = true;
                            AddDockToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], DockData.GetDockCodeNameFromID(DirectorData.GetInstance().DeviceScanList[i].DeviceID), PortHandler.CONNECT_USB, DirectorData.GetInstance().DeviceScanList);
                            break;
                        case "HIDKeyboard":
                            AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_USB);
                            break;
                        case "HIDMouse":
                            AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_USB);
                            break;
                        case "HIDPhone":
                            AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_NONE);
                            break;
                        case "HIDPointingDevice":
                            AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_USB);
                            break;
                        case "HIDPowerButton":
                            AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_NONE);
                            break;
                        case "MassStorageNVMe":
                            AddSataToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_PCI);
                            break;
                        case "MassStorageSata":
                            AddSataToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_USB);
                            break;
                        case "MassStorageSCSI":
                            AddSataToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_SAS);
                            break;
                        case "Memory":
                            AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_NONE);
                            break;
                        case "Monitor":
                            AddVideoToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], "Monitor", PortHandler.CONNECT_VGA);
                            break;
                        case "Motherboard":
                            AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_MOTHER_BOARD);
                            break;
                        case "NIC":
                            AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_NIC);
                            break;
                        case "Power":
                            AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_NONE);
                            break;
                        case "Processor":
                            AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_NONE);
                            break;
                        case "System":
                            AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_NONE);
                            break;
                        case "Thunderbolt":
                            AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_NONE);
                            break;
                        case "USBController":
                            AddUSBControllerToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_USB_CONTROLLER);
                            break;
                        case "USBHub":
                            AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_USB);
                            break;
                        case "USBPort":
                            AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[i], PortHandler.CONNECT_USB);
                            break;
                    }
                }
            }

            // With no dock found, a warning goes to the UI and port finalisation is skipped;
            // otherwise FinalizePortList's result replaces DeviceList.
            if (!containerDevice) {
                WarningToUI(600011, String.Format("{0}:No Supported Dock Found!", "Warning"), null);
            } else {
                DeviceList = PortHandler.FinalizePortList(DeviceList, DirectorData.GetInstance().DeviceScanList, primaryIndex);
            }
            LogOut.Dbg2(800000 + RtnCDnaDir.Code, String.Format("End of DeviceCollection setup, count:{0}", DeviceList.Count.ToString()));
            EndProgress(updateRange);
        }

        private void AddDockToDeviceList(IDeviceItem inComing, string dockName, string connectionType, IDeviceList inComingList) {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering AddDockToDeviceList()");

            // A dock is added only once per instance ID. Its configured sub-devices, looked up in
            // DeviceScanList by DeviceID, are marked as Dock sub-items and added before the dock
            // itself, so they precede it in DeviceList.
            if (DeviceList.FindIndexByDeviceInstanceID(inComing.DeviceInstanceID) == -1) {
                LogOut.Dbg2(800000 + RtnCDnaDir.Code, String.Format("Adding Dock {0} to primary DeviceList", inComing.PNPDeviceID));
                IDockItem dockItem = new DockItem((DeviceItem)inComing);
                int index = 0;
                dockItem.CodeName = dockName;
                FillDockConfiguration(dockItem, inComingList);
                foreach (String subDeviceID in dockItem.SubDeviceIdCollection) {
                    LogOut.Dbg2(800000 + RtnCDnaDir.Code, String.Format("Adding Dock SubItem {0}", subDeviceID));
                    // FindFirstIndexByDeviceID returns the first scanned device with that
                    // DeviceID, so with two identical sub-devices only the first is marked and
                    // added.
                    index = DirectorData.GetInstance().DeviceScanList.FindFirstIndexByDeviceID(subDeviceID);
                    if (index != -1) {
                        LogOut.Dbg2(800000 + RtnCDnaDir.Code, "Dock SubItem FOUND");
                        ((IDeviceItem)DirectorData.GetInstance().DeviceScanList[index]).SubItemOf = "Dock";
                        switch (((IDeviceItem)DirectorData.GetInstance().DeviceScanList[index]).Type) {
                            case "DisplayAdapter":
                                AddVideoToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[index], "DisplayAdapter", PortHandler.CONNECT_NONE);
                                break;
                            case "USBController":
                                AddUSBControllerToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[index], "CNTRL");
                                break;
                            default:
                                AddToDeviceList((IDeviceItem)DirectorData.GetInstance().DeviceScanList[index], PortHandler.CONNECT_NONE);
                                break;
                        }
                        NotifyToUI(700000 + 17, String.Format("Adding Dock Sub-Device: {0}", ((IDeviceItem)DirectorData.GetInstance().DeviceScanList[index]).Name));
                    }
                }

                // The dock's event sender is wired before it is added, like every device added to
                // DeviceList by this class.
                dockItem.LogEventSender = new LoggerEventSvc();
                dockItem.LogEventSender.Result += OnResult;
                dockItem.LogEventSender.Notify += OnNotify;
                dockItem.LogEventSender.Error += OnError;
                dockItem.LogEventSender.Warning += OnWarning;
                dockItem.LogEventSender.PercentageUpdate += OnPercentageUpdate;
                DeviceList.Add(dockItem);
            }
        }

        private IDockItem FillDockConfiguration(IDockItem holderItem, IDeviceList inComingList) {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering FillDockConfiguration()");
            // Only the first configuration set returned by the database is used; with none, the
            // dock gets an empty sub-device array.
            IList<IList<DeviceConfiguration>> configurationList = DBHandler.GetDeviceConfigurationsFromDB(holderItem);
            IList<DeviceConfiguration> configurations = new List<DeviceConfiguration>();
            if (configurationList.Count > 0) {
                configurations = configurationList[0];
            }
            // Basic database info is filled before sub-devices are resolved, and the returned item
            // replaces holderItem.
            holderItem = (IDockItem)DBHandler.FillDeviceBasicInfoFromDB(holderItem);
            string[] subDeviceIds = new string[configurations.Count];
            int i = 0;
            string[] newSubDeviceIdsRow;
            int alternativeIndex = 0;
            bool found = false;
            string subDeviceIdString = string.Empty;
            foreach (DeviceConfiguration deviceConfig in configurations) {
                LogOut.Dbg2(800000 + RtnCDnaDir.Code, string.Format("DB reports:{0} to be added for device:{1}.", deviceConfig.DependentDeviceID, deviceConfig.DeviceID));
                // DependentDeviceID may list alternatives separated by |; the first non-empty one
                // present in the scan list wins. For A|B with only B plugged in, the slot becomes
                // B.
                newSubDeviceIdsRow = deviceConfig.DependentDeviceID.Split('|');
                alternativeIndex = 0;
                subDeviceIdString = string.Empty;
                found = false;
                for (; found == false && alternativeIndex < newSubDeviceIdsRow.Length; alternativeIndex++) {
                    LogOut.Dbg2(800000 + RtnCDnaDir.Code, string.Format("Checking for device {0} in full list", newSubDeviceIdsRow[alternativeIndex]));
                    if (inComingList.FindFirstIndexByDeviceID(newSubDeviceIdsRow[alternativeIndex]) != -1 && newSubDeviceIdsRow[alternativeIndex] != string.Empty) {
                        found = true;
                        subDeviceIdString = newSubDeviceIdsRow[alternativeIndex];
                    }
                }
                // When no alternative is present the slot is still filled, with an empty string,
                // so the array keeps one entry per configuration row.
                if (subDeviceIdString == string.Empty) {
                    LogOut.Warn(600000 + RtnCDnaDir.Code, string.Format("Device {0} not found connected to system!", deviceConfig.DependentDeviceID));
                } else {
                    LogOut.Normal(500000 + RtnCDnaDir.Code, String.Format("Dock Details - Adding {0} to dock configuration list", subDeviceIdString));
                }
                subDeviceIds[i] = subDeviceIdString;
                i++;
            }
            holderItem.SubDeviceIdCollection = subDeviceIds;
            return holderItem;
        }

        private void AddVideoToDeviceList(IDeviceItem inComing, string videoType, string connectionType) {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering AddVideoToDeviceList()");
            // Like the other Add methods, an instance ID already in DeviceList is skipped;
            // otherwise the scanned item is wrapped in a VideoItem of the given type and its
            // events are wired.
            if (DeviceList.FindIndexByDeviceInstanceID(inComing.DeviceInstanceID) == -1) {
                LogOut.Dbg2(800000 + RtnCDnaDir.Code, String.Format("Adding Video {0} to primary DeviceList", inComing.PNPDeviceID));
                IXVEVO.Vision.HW.Devices.Video.IVideoItem videoItem = new IXVEVO.Vision.HW.Devices.Video.VideoItem((DeviceItem)inComing);
                videoItem.Type = videoType;
                videoItem.LogEventSender = new LoggerEventSvc();
                videoItem.LogEventSender.Result += OnResult;
                videoItem.LogEventSender.Notify += OnNotify;
                videoItem.LogEventSender.Error += OnError;
                videoItem.LogEventSender.Warning += OnWarning;
                videoItem.LogEventSender.PercentageUpdate += OnPercentageUpdate;
                DeviceList.Add(videoItem);
            }
        }

        private void AddSataToDeviceList(IDeviceItem inComing, string connectionType) {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering AddSataToDeviceList()");
            // NVMe, SATA and SCSI storage are all wrapped in a SataItem here.
            if (DeviceList.FindIndexByDeviceInstanceID(inComing.DeviceInstanceID) == -1) {
                LogOut.Dbg2(800000 + RtnCDnaDir.Code, String.Format("Adding Sata {0} to primary DeviceList", inComing.PNPDeviceID));
                IXVEVO.Vision.HW.Devices.Storage.Sata.ISataItem myItem = new IXVEVO.Vision.HW.Devices.Storage.Sata.SataItem((DeviceItem)inComing);
                myItem.LogEventSender = new LoggerEventSvc();
                myItem.LogEventSender.Result += OnResult;
                myItem.LogEventSender.Notify += OnNotify;
                myItem.LogEventSender.Error += OnError;
                myItem.LogEventSender.Warning += OnWarning;
                myItem.LogEventSender.PercentageUpdate += OnPercentageUpdate;
                DeviceList.Add(myItem);
            }
        }

        private void AddUSBControllerToDeviceList(IDeviceItem inComing, string connectionType) {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering AddUSBControllerToDeviceList()");
            // Unlike video and storage devices, the scanned object itself is added, with its Type
            // set to USBController.
            if (DeviceList.FindIndexByDeviceInstanceID(inComing.DeviceInstanceID) == -1) {
                LogOut.Dbg2(800000 + RtnCDnaDir.Code, String.Format("Adding controller {0} to primary DeviceList", inComing.PNPDeviceID));
                inComing.Type = "USBController";
                inComing.LogEventSender = new LoggerEventSvc();
                inComing.LogEventSender.Result += OnResult;
                inComing.LogEventSender.Notify += OnNotify;
                inComing.LogEventSender.Error += OnError;
                inComing.LogEventSender.Warning += OnWarning;
                inComing.LogEventSender.PercentageUpdate += OnPercentageUpdate;
                DeviceList.Add(inComing);
            }
        }

        private void AddToDeviceList(IDeviceItem inComing, string connectionType) {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering AddToDeviceList()");
            if (DeviceList.FindIndexByDeviceInstanceID(inComing.DeviceInstanceID) == -1) {
                LogOut.Dbg2(800000 + RtnCDnaDir.Code, String.Format("Adding device {0} to primary DeviceList", inComing.PNPDeviceID));
                // Only CONNECT_ROOT changes behaviour here: the computer item gets Model and
                // BIOSVersion[] properties from the controller's system information, added or
                // updated.
                if (connectionType == PortHandler.CONNECT_ROOT) {
                    inComing.DeviceProperties.UpdateOrAdd(new PropertyItem("Model", inComing.CurrentController.GetSystemInformationValue("SystemProductName"), "string"));
                    inComing.DeviceProperties.UpdateOrAdd(new PropertyItem("BIOSVersion[]", inComing.CurrentController.GetSystemInformationValue("BIOSVersion"), "string"));
                    LogOut.Dbg2(800000 + RtnCDnaDir.Code, String.Format("Assuming ROOT connection is primary system : {0}", inComing.CurrentController.GetSystemInformationValue("SystemProductName")));
                }
                inComing.LogEventSender = new LoggerEventSvc();
                inComing.LogEventSender.Result += OnResult;
                inComing.LogEventSender.Notify += OnNotify;
                inComing.LogEventSender.Error += OnError;
                inComing.LogEventSender.Warning += OnWarning;
                inComing.LogEventSender.PercentageUpdate += OnPercentageUpdate;
                DeviceList.Add(inComing);
            }
        }

        private IList<PortItem> CreateListOfEmptyPortIDs(IList<PortItem> inComingList, string portIdToClear) {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entered CreateListOfEmptyPortIDs()");

                int i = 0;
                for (; i < inComingList.Count; i++) {

                    // Clears every port with that name, not only the first, and returns the same
                    // list it was given.
                    if (inComingList[i].Name == portIdToClear) {
                        LogOut.Dbg2(800000 + RtnCDnaDir.Code, String.Format("clearing portID in inComingList[{0}]", i));
                        inComingList[i].Name = string.Empty;
                    }
                }
            return inComingList;
        }

        private void SetPrimaryInstanceIDByType(ref IDeviceList inComingList, string inComingType) {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entered SetPrimaryInstanceIDByType()");
            int i = 0;
            bool found = false;
            // Clears primaryInstanceID first, so a scan list without the requested type leaves it
            // empty; otherwise the first matching device in list order is chosen.
            primaryInstanceID = string.Empty;
            while(!found && i < inComingList.Count) {
                if (((IDeviceItem)inComingList[i]).Type == inComingType) {
                    found = true;
                    primaryInstanceID = inComingList[i].DeviceInstanceID;
                    LogOut.Dbg2(800000 + RtnCDnaDir.Code, String.Format("primaryInstanceID:{0}", primaryInstanceID));
                } else {
                    i++;
                }
            }
        }

        public string GetUSBAddressPath(IDeviceItem inComing) {

            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entered GetUSBAddressPath()");
            // The detector works out the path against the full scan list; the result is stored on
            // the device and also returned.
            string usbPath = DirectorData.GetInstance().Detector.GetUSBAddressPath(inComing, DirectorData.GetInstance().DeviceScanList);
            inComing.UsbPath = usbPath;
            return usbPath;

        }

        /*
         * This function is to put the device IDs filled in the DevicesToContain into DeviceScanList.
         */
        internal void SetDevicesToContain(bool allDevices, double percentageOffset = 0.001, double updateRange = 100) {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entered SetDevicesToContain()");
            NotifyToUI(700000 + RtnCDnaDir.Code, "Parsing device list for containment.", ResultItem);
            int i = 0;
            int q = 0;
            bool found = false;
            // The containment list is rebuilt on each call, with DeviceIDs stored in lower case.
            DirectorData.GetInstance().DevicesToContainInList = new List<String>();
            IList<string> DBDeviceIDList = DBHandler.GetAllDeviceIDsFromDB();
            LogOut.Dbg2(800000 + RtnCDnaDir.Code, String.Format("DB Collection COUNT:{0}", DBDeviceIDList.Count));
            foreach (IDeviceItem deviceScanListItem in DirectorData.GetInstance().DeviceScanList) {
                i++;
                q = 0;
                found = false;
                ResultItem = LogOut.SetUpdatePercentage(i, DirectorData.GetInstance().DeviceScanList.Count, updateRange, percentageOffset);
                NotifyToUI(700000 + RtnCDnaDir.Code + 10, String.Format("Updating from DB. -> {0}", i));
                // DeviceIDs match the database list case-insensitively by lowercasing both sides.
                // With allDevices set, the first comparison succeeds for every device, but only if
                // the database list has at least one entry; with an empty list the type rule below
                // still applies.
                for (; found == false && q < DBDeviceIDList.Count; q++) {
                    if (deviceScanListItem.DeviceID.ToLower() == DBDeviceIDList[q].ToLower() || allDevices) {
                        DirectorData.GetInstance().DevicesToContainInList.Add(deviceScanListItem.DeviceID.ToLower());
                        found = true;
                    }
                }
                if (!found) {
                    // A device missing from the database is still contained when its type is one
                    // of these; MassStorageSata counts only for the DiskDrive PNP class.
                    if (deviceScanListItem.Type == "Battery" ||
                         deviceScanListItem.Type == "Computer" ||
                         deviceScanListItem.Type == "Dock" ||
                         deviceScanListItem.Type == "HIDKeyboard" ||
                         deviceScanListItem.Type == "HIDMouse" ||
                         deviceScanListItem.Type == "DisplayAdapter" ||
                         (deviceScanListItem.Type == "MassStorageSata" && deviceScanListItem.PNPClass == "DiskDrive") ||
                         deviceScanListItem.Type == "Monitor"
                    ) { 
                            DirectorData.GetInstance().DevicesToContainInList.Add(deviceScanListItem.DeviceID.ToLower());
                    }
                }
            }
            EndProgress(updateRange);
        }

        /*
         * Checks whether the application runs with administrator access
         * and sends the permission state to the UI.
         */
        private void GetAppPermissionState() {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering GetAppPermissionState()");
            // The message ID is Running_admin_true or Running_admin_false, and its translation
            // becomes the display text.
            string descrip = "Running_admin_false";
            if (RunningAsAdmin()) {
                LogOut.Dbg2(800000 + RtnCDnaDir.Code, "Running as ADMINISTRATOR.");
                descrip = "Running_admin_true";
            }
            // Component and percentage are carried over from the previous ResultItem; OnNotify
            // then sends the item on through NotifyToUI.
            ResultItem = new LogItem(LogSeverity.LvlUserNotify,
                700000 + RtnCDnaDir.Code + 11, "AppPermissionState", ResultItem.Component, new MessageNotify("AppPermissionState", descrip, TranslationManager.GetDisplayMessage(descrip)), typeof(MessageNotify), ResultItem.PercentComplete);
            OnNotify(this, new LoggerEventArgs(ResultItem));
        }
        /*
         * Simply returns if the user of the application is using administrator access or not.*/

        public bool RunningAsAdmin() {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering RunningAsAdmin()");
            // IsInRole checks the current process token, so under User Account Control a process
            // of an administrator account that is not elevated gets false.
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            bool hasAdministrativeRight = principal.IsInRole(WindowsBuiltInRole.Administrator);
            return hasAdministrativeRight;
        }
    }
}
