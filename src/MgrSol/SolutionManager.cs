using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IXVEVO.Vision.Dirctr.DNA;
using IXVEVO.Vision.HW;
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.Models;
using IXVEVO.Vision.Models.DNA;
using IXVEVO.Vision.Utils.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXVEVO.Vision.MgrSol
{
    /// <summary>
    /// Runs solutions on devices: each action in order through the device's RunAction, pausing at
    /// a notification that waits for the UI until its answer comes back.
    /// </summary>
    public class SolutionManager
    {
        /// <summary>
        /// One ApplySolutions call: the device and solution pairs to run, where it stands, and the
        /// answers it waits for while paused.
        /// </summary>
        private class SolutionRun
        {
            public List<KeyValuePair<IDeviceItem, SolutionAction>> Pairs = new List<KeyValuePair<IDeviceItem, SolutionAction>>();
            public int PairIndex;
            public int ActionIndex;
            public ExecutionResult Result = new ExecutionResult();
            public IList<string> Answers = new List<string>();
        }

        private ILogger LogOut = new LoggerEngine("IXVEVO.Vision.MgrSol.SolutionManager");
        private readonly List<SolutionRun> waitingRuns = new List<SolutionRun>();
        private readonly object reportLock = new object();
        private Thread lastReport;

        /// <summary>
        /// Raises the solutions' notifications, "SolutionComplete" among them, and errors.
        /// </summary>
        public LoggerEventSvc EventSender
        {
            get { return LogOut.EventSender; }
        }

        /// <summary>
        /// Runs each solution of the JSON list on each device until the solutions end or one waits
        /// for the UI, and returns the result of the run.
        /// </summary>
        public ExecutionResult ApplySolutions(IDeviceList devices, string json)
        {
            LogOut.Dbg3(800000, "Entering ApplySolutions()");
            SolutionRun run = new SolutionRun();
            foreach (IDeviceItem device in devices)
            {
                foreach (SolutionAction solution in JsonConvert.DeserializeObject<List<SolutionAction>>(json))
                {
                    run.Pairs.Add(new KeyValuePair<IDeviceItem, SolutionAction>(device, solution));
                }
            }
            run.Result.StartTime = DateTime.Now;
            Run(run);
            return run.Result;
        }

        /// <summary>
        /// Resumes the paused solution that has a button whose action is the request's Action, and
        /// returns its result; null when no paused solution waits for that answer.
        /// </summary>
        public ExecutionResult ContinueApplySolutions(JsonRequest request)
        {
            LogOut.Dbg3(800000, "Entering ContinueApplySolutions()");
            SolutionRun run;
            lock (waitingRuns)
            {
                run = waitingRuns.FirstOrDefault(r => r.Answers.Any(a => string.Equals(a, request.Action, StringComparison.OrdinalIgnoreCase)));
                if (run == null)
                {
                    LogOut.Dbg1(800000, string.Format("No solution waits for the answer {0}.", request.Action));
                    return null;
                }
                waitingRuns.Remove(run);
            }
            Run(run);
            return run.Result;
        }

        /// <summary>
        /// Runs the actions from where the run stands, until a notification waits for the UI or
        /// the run ends. An ended run is reported as "SolutionComplete" from a foreground worker,
        /// once the solution handler has put the returned result in its saveList, so that the
        /// report saves it; the process waits for the report.
        /// </summary>
        private void Run(SolutionRun run)
        {
            run.Result.Outcome = "Running";
            bool success = true;
            for (; success && run.PairIndex < run.Pairs.Count; run.PairIndex++, run.ActionIndex = 0)
            {
                IDeviceItem device = run.Pairs[run.PairIndex].Key;
                SolutionAction solution = run.Pairs[run.PairIndex].Value;
                run.Result.DeviceID = device.DeviceID;
                run.Result.DeviceInstanceID = device.DeviceInstanceID;
                run.Result.SolutionID = solution.SolutionID;
                run.Result.SolutionName = solution.SolutionName;
                for (; success && run.ActionIndex < solution.actions.Count; run.ActionIndex++)
                {
                    ActionItem action = solution.actions[run.ActionIndex];
                    string[] parameters = GetParameters(action.CommandParameters);
                    LogOut.Dbg1(800000, string.Format("{0}: running {1} on {2}.", solution.SolutionName, action.CommandName, device.PNPDeviceID));
                    try
                    {
                        success = device.RunAction(action.CommandName, parameters);
                    }
                    catch (Exception e)
                    {
                        LogOut.Error(900000, string.Format("{0}: {1} failed: {2}", solution.SolutionName, action.CommandName, e.Message));
                        success = false;
                    }
                    if (success && action.CommandName == "SendNotification" && parameters.Length > 3 && parameters[1] == "SolutionWaitingUI")
                    {
                        run.ActionIndex++;
                        run.Answers = JsonConvert.DeserializeObject<UIDisplayData>(parameters[3]).UiDisplayData.Select(d => d.ActionName).ToList();
                        run.Result.Outcome = "WaitingUI";
                        lock (waitingRuns)
                        {
                            waitingRuns.Add(run);
                        }
                        return;
                    }
                }
            }

            run.Result.Outcome = success ? "Success" : "Failed";
            run.Result.EndTime = DateTime.Now;
            if (!success)
            {
                LogOut.Error(900000, string.Format("Solution {0} failed on {1}.", run.Result.SolutionName, run.Result.DeviceInstanceID));
            }
            string result = JsonConvert.SerializeObject(run.Result);
            lock (reportLock)
            {
                // The report before this one saves and clears saveList first, so that this result
                // is not cleared before its own report sees it.
                if (lastReport != null && lastReport != Thread.CurrentThread)
                {
                    lastReport.Join();
                }
                int listed = TimesListed(run.Result);
                lastReport = new Thread(() =>
                {
                    while (listed >= 0 && TimesListed(run.Result) == listed)
                    {
                        Thread.Sleep(10);
                    }
                    LogOut.Notify(700000, "SolutionComplete", result, typeof(ExecutionResult));
                }) { IsBackground = false };
                lastReport.Start();
            }
        }

        /// <summary>
        /// How often the solution handler's saveList holds the result, which the handler adds
        /// after the call that ran it returns; -1 when this is not the manager that the handler
        /// calls, as no one then lists its results.
        /// </summary>
        private int TimesListed(ExecutionResult result)
        {
            DirectorData data = DirectorData.GetInstance();
            if (data.SolutionMgr != this || data.SolutionHdlr == null)
            {
                return -1;
            }
            while (true)
            {
                try
                {
                    return data.SolutionHdlr.saveList.Count(r => r == result);
                }
                catch (InvalidOperationException)
                {
                    // The list changed while it was read: read it again.
                }
            }
        }

        /// <summary>
        /// The Name and then the DataValue, where there is one, of each parameter of the JSON list.
        /// </summary>
        private static string[] GetParameters(string commandParameters)
        {
            List<string> parameters = new List<string>();
            if (!string.IsNullOrEmpty(commandParameters))
            {
                foreach (JObject parameter in JArray.Parse(commandParameters))
                {
                    parameters.Add((string)parameter["Name"]);
                    if (parameter["DataValue"] != null)
                    {
                        parameters.Add((string)parameter["DataValue"]);
                    }
                }
            }
            return parameters.ToArray();
        }
    }
}
