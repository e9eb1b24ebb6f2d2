using System;
using System.Collections.Generic;

namespace IXVEVO.Vision.Models.DNA
{
    /// <summary>
    /// A solution as the UI lists it.
    /// </summary>
    public class UISolution
    {
        /// <summary>
        /// An empty solution.
        /// </summary>
        public UISolution()
        {
        }

        /// <summary>
        /// A solution as the UI lists it.
        /// </summary>
        public UISolution(string solutionName, int solutionID, int solutionTypeID, string solutionLocation, string displayMessage)
        {
            SolutionName = solutionName;
            SolutionID = solutionID;
            SolutionTypeID = solutionTypeID;
            SolutionLocation = solutionLocation;
            DisplayMessage = displayMessage;
        }

        /// <summary>
        /// The solution's name.
        /// </summary>
        public string SolutionName { get; set; }

        /// <summary>
        /// The solution's ID.
        /// </summary>
        public int SolutionID { get; set; }

        /// <summary>
        /// The solution's type, an eSolutionType.
        /// </summary>
        public int SolutionTypeID { get; set; }

        /// <summary>
        /// Where the UI lists it.
        /// </summary>
        public string SolutionLocation { get; set; }

        /// <summary>
        /// Its text.
        /// </summary>
        public string DisplayMessage { get; set; }
    }

    /// <summary>
    /// A solution with the actions that carry it out, in order.
    /// </summary>
    public class SolutionAction
    {
        /// <summary>
        /// The solution's name.
        /// </summary>
        public string SolutionName { get; set; }

        /// <summary>
        /// The solution's ID.
        /// </summary>
        public int SolutionID { get; set; }

        /// <summary>
        /// The solution's type, an eSolutionType.
        /// </summary>
        public int SolutionTypeID { get; set; }

        /// <summary>
        /// The actions in order.
        /// </summary>
        public List<ActionItem> actions { get; set; } = new List<ActionItem>();
    }

    /// <summary>
    /// One action of a solution: a device command and its parameters, a JSON list of
    /// {"Name", "DataValue"} entries.
    /// </summary>
    public class ActionItem
    {
        /// <summary>
        /// The device action to run.
        /// </summary>
        public string CommandName { get; set; }

        /// <summary>
        /// The action's parameters as JSON.
        /// </summary>
        public string CommandParameters { get; set; }
    }

    /// <summary>
    /// The solutions that can run on one device.
    /// </summary>
    public class SolHdlrSolRequestList
    {
        /// <summary>
        /// No solutions.
        /// </summary>
        public SolHdlrSolRequestList()
        {
            SolutionList = new List<SolutionAction>();
        }

        /// <summary>
        /// The solutions.
        /// </summary>
        public IList<SolutionAction> SolutionList { get; set; }
    }

    /// <summary>
    /// One run of a solution on a device, as DADiags keeps it.
    /// </summary>
    public class ExecutionResult
    {
        /// <summary>
        /// Identifies the run.
        /// </summary>
        public string ExecutionGUID { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// The device ID.
        /// </summary>
        public string DeviceID { get; set; }

        /// <summary>
        /// The instance ID of the device.
        /// </summary>
        public string DeviceInstanceID { get; set; }

        /// <summary>
        /// The solution's ID.
        /// </summary>
        public int SolutionID { get; set; }

        /// <summary>
        /// The solution's name.
        /// </summary>
        public string SolutionName { get; set; }

        /// <summary>
        /// Running, WaitingUI, Success or Failed.
        /// </summary>
        public string Outcome { get; set; }

        /// <summary>
        /// When the run started.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// When the run ended.
        /// </summary>
        public DateTime EndTime { get; set; }
    }
}
