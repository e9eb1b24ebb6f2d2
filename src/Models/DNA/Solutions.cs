using System;
using System.Collections.Generic;

namespace IXVEVO.Vision.Models.DNA
{
    /// <summary>
    /// A solution as the UI lists it.
    /// </summary>
    public class UISolution
    {
        public UISolution()
        {
        }

        public UISolution(string solutionName, int solutionID, int solutionTypeID, string solutionLocation, string displayMessage)
        {
            SolutionName = solutionName;
            SolutionID = solutionID;
            SolutionTypeID = solutionTypeID;
            SolutionLocation = solutionLocation;
            DisplayMessage = displayMessage;
        }

        public string SolutionName { get; set; }

        public int SolutionID { get; set; }

        public int SolutionTypeID { get; set; }

        public string SolutionLocation { get; set; }

        public string DisplayMessage { get; set; }
    }

    /// <summary>
    /// A solution with the actions that carry it out, in order.
    /// </summary>
    public class SolutionAction
    {
        public string SolutionName { get; set; }

        public int SolutionID { get; set; }

        public int SolutionTypeID { get; set; }

        public List<ActionItem> actions { get; set; } = new List<ActionItem>();
    }

    /// <summary>
    /// One action of a solution: a device command and its parameters, a JSON list of
    /// {"Name", "DataValue"} entries.
    /// </summary>
    public class ActionItem
    {
        public string CommandName { get; set; }

        public string CommandParameters { get; set; }
    }

    /// <summary>
    /// The solutions that can run on one device.
    /// </summary>
    public class SolHdlrSolRequestList
    {
        public SolHdlrSolRequestList()
        {
            SolutionList = new List<SolutionAction>();
        }

        public IList<SolutionAction> SolutionList { get; set; }
    }

    /// <summary>
    /// One run of a solution on a device, as DADiags keeps it.
    /// </summary>
    public class ExecutionResult
    {
        public string ExecutionGUID { get; set; } = Guid.NewGuid().ToString();

        public string DeviceID { get; set; }

        public string DeviceInstanceID { get; set; }

        public int SolutionID { get; set; }

        public string SolutionName { get; set; }

        /// <summary>
        /// Running, WaitingUI, Success or Failed.
        /// </summary>
        public string Outcome { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }
    }
}
