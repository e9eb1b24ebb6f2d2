/*
 * Reads a device's solution actions from the database and turns them into UI entries, keeping a
 * run list for each device instance ID so that a name picked in the UI can later be resolved to
 * its full action. GetSolution reads that cache, so for a given instance it only finds something
 * after FillSolutionsForDevice has run. UI replies such as "Response:Ok:Name" are turned into
 * "solution: Name" before the lookup. RunSolutionForDevice and GetUIResponse each add an
 * ExecutionResult to saveList, and SaveSolutionExecutionToDB sends the whole list to the database
 * as JSON in one call. At Test1 severity, two fixed test solutions can be added for qualifying
 * monitors.
 */
using System.Collections.Generic;
using IXVEVO.Vision.Utils.Logging;
using IXVEVO.Vision.HW;
using IXVEVO.Vision.HW.Devices;

namespace IXVEVO.Vision.Dirctr.DNA
{
    internal class SolutionHandler
    {
        /// <summary>
        /// Run list for each device instance ID. FillSolutionsForDevice replaces an entry,
        /// AddDebugMonitorSolutionToCoreList appends to it, and GetSolution reads it.
        /// </summary>
        internal IDictionary<string, Models.DNA.SolHdlrSolRequestList> SolutionList;
        /// <summary>
        /// Results gathered by RunSolutionForDevice and GetUIResponse. Nothing in this class clears
        /// the list, so each save sends every result gathered since construction.
        /// </summary>
        internal List<Models.DNA.ExecutionResult> saveList;
        private ILogger LogOut;

        internal SolutionHandler()
        {
            LogOut = new LoggerEngine("IXVEVO.Vision.Dirctr.DNA.SolutionHandler");
            SolutionList = new Dictionary<string, Models.DNA.SolHdlrSolRequestList>();
            saveList = new List<Models.DNA.ExecutionResult>();
        }

        /// <summary>
        /// Fill ui solutions
        /// </summary>
        /// <param name="inComingDevice"></param>
        /// <returns></returns>
        internal IList<Models.DNA.UISolution> FillSolutionsForDevice(IDeviceItem inComingDevice)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering FillSolutionsForDevice()");

            Models.DNA.SolHdlrSolRequestList solCoreList = new Models.DNA.SolHdlrSolRequestList();
            // Only the Troubleshooting location is queried. The "Updates" label is assigned in the
            // loop below by solution type, not by this query.
            IList<Models.DNA.SolutionAction> slList = DirectorData.GetInstance().DBHandler.GetDeviceSolutionActions(inComingDevice.DeviceID, (int)Models.DNA.eUISolutionLocation.Troubleshooting);
            IList<Models.DNA.UISolution> uiReturn = new List<Models.DNA.UISolution>();
            string solLocation = "Troubleshooting";

            // Each action goes into both lists in the same order, so the UI list and the cached
            // run list match one to one until debug entries are appended.
            foreach (Models.DNA.SolutionAction sL in slList)
            {
                solCoreList.SolutionList.Add(sL);

                // AvailableUpdate and InstalledUpdate go under "Updates". Every other type ID,
                // unknown ones included, falls to "Troubleshooting", so a value from an earlier
                // iteration never carries over.
                switch (sL.SolutionTypeID)
                {
                    case (int)Models.DNA.eSolutionType.AvailableUpdate:
                        solLocation = "Updates";
                        break;
                    case (int)Models.DNA.eSolutionType.InstalledUpdate:
                        solLocation = "Updates";
                        break;
                    default:
                        solLocation = "Troubleshooting";
                        break;
                }

                LogOut.Dbg2(800000 + RtnCDnaDir.Code, string.Format("Solution:{0} set to UI location:{1}.", sL.SolutionName, solLocation));
                uiReturn.Add(new Models.DNA.UISolution(sL.SolutionName, sL.SolutionID, sL.SolutionTypeID, solLocation,Utils.MgrTran.TranslationManager.GetDisplayMessage(sL.SolutionName)));
            }
            
            // Each call replaces the cached run list of the device instance, so GetSolution finds
            // the solutions that the database holds now.
            SolutionList[inComingDevice.DeviceInstanceID] = solCoreList;

            // This must follow the cache assignment, because the debug helper only appends to a
            // cache entry that already exists for the instance.
            uiReturn = AddDebugSolutionsForMonitors(uiReturn, inComingDevice, slList);

            return uiReturn;
        }

        /// <summary>
        /// Appends two fixed test solutions to both the UI list and the cached run list. This only
        /// happens at Test1 severity, for a "Monitor" whose Manufacturer property is "IXVEVO" and
        /// which has fewer than 6 database solutions. Otherwise the incoming list is returned
        /// untouched.
        /// </summary>
        internal IList<Models.DNA.UISolution> AddDebugSolutionsForMonitors(IList<Models.DNA.UISolution> inComing, IDeviceItem inComingDevice, IList<Models.DNA.SolutionAction> slList)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering AddDebugSolutionsForMonitors()");

            // testing dna work flows 
            // debug test adding solution
            if (LogOut.SystemSeverityLevel() == LogSeverity.Test1 &&
                inComingDevice.Type == "Monitor" &&
                (string)(inComingDevice.GetProperty("Manufacturer")) == DNAConstants.MANUFACTURER &&
                slList.Count < 6)
            {
                LogOut.Test1(400000 + RtnCDnaDir.Code, "TESING - test1.flg flag set.");

                // These UI entries are built by hand rather than read from the database. Only
                // their name links them to the run list entry added below.
                Models.DNA.UISolution S_DisplayTroubleShooting = new Models.DNA.UISolution();
                S_DisplayTroubleShooting.SolutionID = (int)Models.DNA.eSolutionID.S_DisplayTroubleShooting;
                S_DisplayTroubleShooting.SolutionName = "Solution: Display Troubleshooting";
                S_DisplayTroubleShooting.SolutionTypeID = (int)Models.DNA.eSolutionType.Self;
                S_DisplayTroubleShooting.SolutionLocation = "Troubleshooting";
                S_DisplayTroubleShooting.DisplayMessage = Utils.MgrTran.TranslationManager.GetDisplayMessage(S_DisplayTroubleShooting.SolutionName);
                inComing.Add(S_DisplayTroubleShooting);
                // The matching run list entry is what lets GetSolution resolve this UI entry
                // later. It is added only if the instance is cached and the database returns a
                // template. If not, the UI entry still shows but looks up to an empty action.
                AddDebugMonitorSolutionToCoreList(inComingDevice.DeviceInstanceID, S_DisplayTroubleShooting);
                LogOut.Test1(400000 + RtnCDnaDir.Code, string.Format("Solution:{0} added to device for testing.", S_DisplayTroubleShooting.SolutionName, S_DisplayTroubleShooting.SolutionLocation));

                Models.DNA.UISolution S_CustomerAdvisory_c07636296 = new Models.DNA.UISolution();
                S_CustomerAdvisory_c07636296.SolutionID = (int)Models.DNA.eSolutionID.S_CustomerAdvisory_c07636296;
                S_CustomerAdvisory_c07636296.SolutionName = "Solution: Advisory c07636296";
                S_CustomerAdvisory_c07636296.SolutionTypeID = (int)Models.DNA.eSolutionType.Self;
                S_CustomerAdvisory_c07636296.SolutionLocation = "Troubleshooting";
                S_CustomerAdvisory_c07636296.DisplayMessage = Utils.MgrTran.TranslationManager.GetDisplayMessage(S_CustomerAdvisory_c07636296.SolutionName);
                inComing.Add(S_CustomerAdvisory_c07636296);
                AddDebugMonitorSolutionToCoreList(inComingDevice.DeviceInstanceID, S_CustomerAdvisory_c07636296);
                LogOut.Test1(400000 + RtnCDnaDir.Code, string.Format("Solution:{0} added to device for testing.", S_CustomerAdvisory_c07636296.SolutionName, S_CustomerAdvisory_c07636296.SolutionLocation));

            }

            return inComing;
        }

        private void AddDebugMonitorSolutionToCoreList(string deviceInstanceID, Models.DNA.UISolution inComing)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering AddDebugSolutionToCoreList()");

            // intertwine monitor solutions into solution core list
            if (SolutionList.Keys.Contains(deviceInstanceID))
            {
                Models.DNA.SolHdlrSolRequestList solCoreList = SolutionList[deviceInstanceID];
                IList<Models.DNA.SolutionAction> slList = new List<Models.DNA.SolutionAction>();

                switch (inComing.SolutionName)
                {
                    case "Solution: Display Troubleshooting":
                        // Only the first returned action is used, and it must carry at least one
                        // action in its actions list. That action's CommandParameters is
                        // overwritten with a fixed JSON payload holding the display message and an
                        // OK button.
                        slList = DirectorData.GetInstance().DBHandler.GetDeviceSolutionActions("DISPLAY\\HPN36D6", (int)Models.DNA.eSolutionType.Self);
                        if (slList.Count > 0)
                        {
                            slList[0].actions[0].CommandParameters = "[{\"Name\":\"Info_Message_Display_Troubleshooting\"},{\"Name\":\"SolutionWaitingUI\",\"DataValue\":\"Info_Message_Display_Troubleshooting\"},{\"Name\":\"{\\\"UiDisplayData\\\":[{\\\"Label\\\":\\\"Info_OK\\\",\\\"Type\\\":\\\"button\\\",\\\"ActionName\\\":\\\"Response: Action_display_troubleshooting_OK\\\",\\\"DataValues\\\":{}}]}\"}]";
                        }
                        break;
                    case "Solution: Advisory c07636296":
                        // Same pattern as the case above, with a different fixed device ID and the
                        // advisory payload.
                        slList = DirectorData.GetInstance().DBHandler.GetDeviceSolutionActions("DISPLAY\\HPN3465", (int)Models.DNA.eSolutionType.Self);
                        if (slList.Count > 0)
                        {
                            slList[0].actions[0].CommandParameters = "[{\"Name\":\"Info_Message_Customer_Advisory_c07636296\"},{\"Name\":\"SolutionWaitingUI\",\"DataValue\":\"Info_Message_Customer_Advisory_c07636296\"},{\"Name\":\"{\\\"UiDisplayData\\\":[{\\\"Label\\\":\\\"Info_OK\\\",\\\"Type\\\":\\\"button\\\",\\\"ActionName\\\":\\\"Response: Action_Customer_Advisory_c07636296_OK\\\",\\\"DataValues\\\":{}}]}\"}]";
                        }
                        break;
                    default:
                        break;
                }

                // Nothing is appended when the name matches neither case, because slList is then
                // the empty list created above, or when the database holds no template for it.
                if (slList.Count > 0)
                {
                    LogOut.Test1(400000 + RtnCDnaDir.Code, string.Format("Solution:{0} added to full run list.", slList[0].SolutionName));
                    solCoreList.SolutionList.Add(slList[0]);
                    SolutionList[deviceInstanceID] = solCoreList;
                }
            }

        }

        /// <summary>
        /// Run solution
        /// </summary>
        /// <param name="inComingDevice"></param>
        /// <param name="inComingSolution"></param>
        internal void RunSolutionForDevice(IDeviceItem inComingDevice, Models.DNA.SolutionAction inComingSolution)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering RunSolutionForDevice()");

            // Make a Mr device list, containing the device
            if (inComingDevice != null)
            {
                IDeviceList dl = new DeviceList();
                dl.Add(inComingDevice);

                IList<Models.DNA.SolutionAction> solutionActions = new List<Models.DNA.SolutionAction>();
                // ApplySolutions takes a JSON string, so the single solution is wrapped in a
                // one-element list and serialized as an array.
                solutionActions.Add(inComingSolution);

                Models.DNA.ExecutionResult executionResult = DirectorData.GetInstance().SolutionMgr.ApplySolutions(dl, Newtonsoft.Json.JsonConvert.SerializeObject(solutionActions));

                // The result is only kept in memory here. It reaches the database when
                // SaveSolutionExecutionToDB is called.
                saveList.Add(executionResult);
            }
        }

        /// <summary>
        /// Save solutions
        /// </summary>
        /// <returns></returns>
        internal bool SaveSolutionExecutionToDB()
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering SaveSolutionExecutionToDB()");

            bool success = false;

            // saveList is created in the constructor, so this guard normally passes. An empty list
            // is still serialized as "[]" and sent. The method returns false only when the list is
            // null or the handler reports failure.
            if (saveList != null)
            {
                success = DirectorData.GetInstance().DBHandler.SaveSolutionExecutions(Newtonsoft.Json.JsonConvert.SerializeObject(saveList));
            }

            return success;
        }

        /// <summary>
        /// Find and Get a solution
        /// </summary>
        /// <param name="solutionToGet"></param>
        /// <returns></returns>
        internal Models.DNA.SolutionAction GetSolution(string instanceID, string solutionToGet, string parameters)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering GetSolution()");

            // This fresh default instance is returned when the instance isn't cached or no name
            // matches, so callers never receive null and must inspect the object to tell a miss
            // from a hit.
            Models.DNA.SolutionAction sA = new Models.DNA.SolutionAction();

            if (SolutionList.Keys.Contains(instanceID))
            {
                Models.DNA.SolHdlrSolRequestList solCoreList = SolutionList[instanceID];

                int i = 0;
                bool solutionFound = false;

                // Example: "Response:Ok:Display Troubleshooting" becomes "solution: Display
                // Troubleshooting". That matches a cached "Solution: Display Troubleshooting"
                // because both sides are lowercased in the loop.
                string solutionName = GetSolutionNameFromResponse(solutionToGet);

                // Linear scan that stops at the first match, so if names repeat, the earliest
                // entry wins. A null SolutionName in the list would throw on ToLower.
                while (!solutionFound && i < solCoreList.SolutionList.Count)
                {
                    LogOut.Dbg2(800000 + RtnCDnaDir.Code, string.Format("Looking for solution name:{0}, in solution item:{1}",solutionName,solCoreList.SolutionList[i].SolutionName));

                    if (solCoreList.SolutionList[i].SolutionName.ToLower() == solutionName.ToLower())
                    {
                        solutionFound = true;
                        sA = solCoreList.SolutionList[i];
                        LogOut.Dbg2(800000 + RtnCDnaDir.Code, "Found solution in list.");
                    }
                    else
                    {
                        i++;
                    }
                }
            }

            return sA;
        }

        /// <summary>
        /// Get actual solution name from responses which indicate a "do then go" action sent from the UI
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        internal string GetSolutionNameFromResponse(string response)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering GetSolutionNameFromResponse()");

            string sn = response;

            // Only strings containing "response:" in any case are parsed. Anything else, including
            // a plain solution name, is returned unchanged. A null response throws here.
            if (response.ToLower().Contains("response:"))
            {
                string[] resp = response.Split(':');
                // At least three colon-separated parts are needed. "Response:
                // Action_display_troubleshooting_OK" splits into two parts, so it is returned
                // whole.
                if (resp.Length > 2)
                {
                    // resp[1] is compared without trimming, so "Response: ok:X", with spaces,
                    // matches no case. Cancel, disagree, no and any unlisted word leave the whole
                    // response as the name, which normally matches no cached solution.
                    switch (resp[1].ToLower())
                    {
                        case "cancel":
                            // do nothing
                            break;
                        case "disagree":
                            // do nothing
                            break;
                        case "no":
                            // do nothing
                            break;
                        case "agree":
                            // Only resp[2] is kept: "Response:Yes:A:B" gives "solution: A", and
                            // the text after the second colon is dropped.
                            sn = "solution: " + resp[2];
                            break;
                        case "ok":
                            sn = "solution: " + resp[2];
                            break;
                        case "yes":
                            sn = "solution: " + resp[2];
                            break;
                    }
                }
            }

            return sn;
        }

        /// <summary>
        /// For the two test solution names, swaps inComing for the database template with that
        /// exact, case-sensitive name and rewrites its first action's CommandParameters. If several
        /// templates match, the last one wins. Any other name returns inComing unchanged.
        /// </summary>
        internal Models.DNA.SolutionAction AddDebugActions(Models.DNA.SolutionAction inComing, string solutionToGet)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering AddDebugActions()");

            if (solutionToGet == "Solution: Display Troubleshooting")
            {
                // This device ID differs from the ones used by AddDebugMonitorSolutionToCoreList,
                // so the template may come from a different record than the one cached for the UI.
                IList<Models.DNA.SolutionAction> slList = DirectorData.GetInstance().DBHandler.GetDeviceSolutionActions("DISPLAY\\CMN14C0", (int)Models.DNA.eSolutionType.Self);

                foreach (Models.DNA.SolutionAction sA in slList)
                {
                    if (sA.SolutionName == "Solution: Display Troubleshooting")
                    {
                        inComing = sA;
                        sA.actions[0].CommandParameters = "[{\"Name\":\"Info_Message_Display_Troubleshooting\"},{\"Name\":\"SolutionWaitingUI\",\"DataValue\":\"Info_Message_Display_Troubleshooting\"},{\"Name\":\"{\\\"UiDisplayData\\\":[{\\\"Label\\\":\\\"Info_OK\\\",\\\"Type\\\":\\\"button\\\",\\\"ActionName\\\":\\\"Response: Action_display_troubleshooting_OK\\\",\\\"DataValues\\\":{}}]}\"}]";
                    }
                }
            }
            else if (solutionToGet == "Solution: Advisory c07636296")
            {
                IList<Models.DNA.SolutionAction> slList = DirectorData.GetInstance().DBHandler.GetDeviceSolutionActions("DISPLAY\\HPN3411", (int)Models.DNA.eSolutionType.Self);

                foreach (Models.DNA.SolutionAction sA in slList)
                {
                    if (sA.SolutionName == "Solution: Advisory c07636296")
                    {
                        inComing = sA;
                        sA.actions[0].CommandParameters = "[{\"Name\":\"Info_Message_Customer_Advisory_c07636296\"},{\"Name\":\"SolutionWaitingUI\",\"DataValue\":\"Info_Message_Customer_Advisory_c07636296\"},{\"Name\":\"{\\\"UiDisplayData\\\":[{\\\"Label\\\":\\\"Info_OK\\\",\\\"Type\\\":\\\"button\\\",\\\"ActionName\\\":\\\"Response: Action_Customer_Advisory_c07636296_OK\\\",\\\"DataValues\\\":{}}]}\"}]";
                    }
                }

            }

            return inComing;
        }

        internal void GetUIResponse(Models.DNA.JsonRequest inComingJsonRequest)
        {
            // The UI reply is handed to ContinueApplySolutions, and its result is recorded exactly
            // like a result from RunSolutionForDevice, waiting for the next save.
            Models.DNA.ExecutionResult executionResult = DirectorData.GetInstance().SolutionMgr.ContinueApplySolutions(inComingJsonRequest);

            saveList.Add(executionResult);
        }
    }
}
