/*
 * Reads device, configuration and solution data from the DADiags database and writes solution
 * execution results back, both through DBUtility.DBProvider. Every read goes through Query, which
 * turns one column and value into a condition dictionary, and GetData, which hands the query and
 * condition to a new DataManager. The returned rows are then sorted, grouped and mapped in memory
 * with LINQ. A failed read is logged and yields no rows, so callers get an empty list or null
 * instead of an exception. Writes use one connection and one parameterized command per result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using IXVEVO.Vision.MgrInf;
using IXVEVO.Vision.MgrInf.DBCom;
using IXVEVO.Vision.Models.DNA;
using IXVEVO.Vision.Utils.Logging;
using Newtonsoft.Json;

namespace IXVEVO.Vision.Dirctr.DNA.DBHndl
{
    /// <summary>
    /// Reads the dock data of DADiags and saves solution executions in it, through the provider
    /// that DBUtility holds.
    /// </summary>
    public class DBDataHandler
    {
        private ILogger LogOut = new LoggerEngine("IXVEVO.Vision.Dirctr.DNA.DBHndl.DBDataHandler");

        /// <summary>
        /// The dock ports and other attributes of a device.
        /// </summary>
        public List<DeviceAttribute> GetDeviceAttributesFromDB(string deviceID)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering GetDeviceAttributesFromDB()");
            // The rows are sorted here by AttributeOrder. The direct (string) casts and
            // Convert.ToInt32 throw on a DBNull value, and GetData does not catch that exception.
            return Query("SELECT DeviceID, AttributeName, AttributeValue, AttributeOrder FROM DeviceAttributes", "DeviceID", deviceID)
                .OrderBy(row => Convert.ToInt32(row["AttributeOrder"]))
                .Select(row => new DeviceAttribute { DeviceID = (string)row["DeviceID"], Name = (string)row["AttributeName"], Value = (string)row["AttributeValue"] })
                .ToList();
        }

        /// <summary>
        /// The configuration sets of a device, in set order, each with its sub-devices in order.
        /// </summary>
        public IList<IList<DeviceConfiguration>> GetDeviceConfigurations(string deviceID)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering GetDeviceConfigurations()");
            // Sorting by ConfigurationOrder before grouping keeps that order inside each set,
            // because GroupBy keeps element order; the sets are then sorted by number. For
            // example, rows (set 2, order 1), (set 1, order 2), (set 1, order 1) become [[set 1
            // order 1, set 1 order 2], [set 2 order 1]].
            return Query("SELECT DeviceID, ConfigurationSet, DependentDeviceID, ConfigurationOrder FROM DeviceConfigurations", "DeviceID", deviceID)
                .OrderBy(row => Convert.ToInt32(row["ConfigurationOrder"]))
                .GroupBy(row => Convert.ToInt32(row["ConfigurationSet"]))
                .OrderBy(set => set.Key)
                .Select(set => (IList<DeviceConfiguration>)set.Select(row => new DeviceConfiguration { DeviceID = (string)row["DeviceID"], DependentDeviceID = (string)row["DependentDeviceID"] }).ToList())
                .ToList();
        }

        /// <summary>
        /// What DADiags knows of a device, null when it does not know it.
        /// </summary>
        public DeviceBasicInfo GetDeviceBasicInfoFromDB(string deviceID)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering GetDeviceBasicInfoFromDB()");
            // FirstOrDefault gives null when no row matches or when the read fails.
            // Convert.ToString turns a DBNull Name or Model into an empty string, while DeviceID
            // is cast directly.
            return Query("SELECT DeviceID, Name, Model FROM Devices", "DeviceID", deviceID)
                .Select(row => new DeviceBasicInfo { DeviceID = (string)row["DeviceID"], Name = Convert.ToString(row["Name"]), Model = Convert.ToString(row["Model"]) })
                .FirstOrDefault();
        }

        /// <summary>
        /// The IDs of every device DADiags knows.
        /// </summary>
        public IList<string> GetAllDeviceIDsFromDB()
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering GetAllDeviceIDsFromDB()");
            // A null column makes Query send an empty condition, since no device is being filtered
            // for.
            return Query("SELECT DeviceID FROM Devices", null, null).Select(row => (string)row["DeviceID"]).ToList();
        }

        /// <summary>
        /// The solutions that DADiags offers a device at a location, each with its actions in
        /// order.
        /// </summary>
        public IList<SolutionAction> GetDeviceSolutionActions(string deviceID, int locationID)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering GetDeviceSolutionActions()");
            List<SolutionAction> solutions = new List<SolutionAction>();
            Dictionary<string, object> condition = new Dictionary<string, object>();
            // The keys are qualified with DeviceSolutions because the query joins two tables.
            condition.Add("DeviceSolutions.DeviceID", deviceID);
            condition.Add("DeviceSolutions.LocationID", locationID);
            foreach (DataRow row in GetData("SELECT Solutions.SolutionID, SolutionName, SolutionTypeID FROM DeviceSolutions JOIN Solutions ON Solutions.SolutionID = DeviceSolutions.SolutionID", condition))
            {
                SolutionAction solution = new SolutionAction { SolutionID = Convert.ToInt32(row["SolutionID"]), SolutionName = (string)row["SolutionName"], SolutionTypeID = Convert.ToInt32(row["SolutionTypeID"]) };
                // Each solution runs its own SolutionActions query. If that read fails, the
                // solution is still added, with an empty action list.
                solution.actions = Query("SELECT ActionOrder, CommandName, CommandParameters FROM SolutionActions", "SolutionID", solution.SolutionID)
                    .OrderBy(action => Convert.ToInt32(action["ActionOrder"]))
                    .Select(action => new ActionItem { CommandName = (string)action["CommandName"], CommandParameters = Convert.ToString(action["CommandParameters"]) })
                    .ToList();
                solutions.Add(solution);
            }
            return solutions;
        }

        /// <summary>
        /// Saves a JSON list of ExecutionResults in SolutionExecutions, replacing a row saved
        /// before for the same execution.
        /// </summary>
        public bool SaveSolutionExecutions(string json)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering SaveSolutionExecutions()");
            try
            {
                // One connection serves every result. There is no transaction, so rows written
                // before a failure stay written while the method returns false.
                using (DbConnection connection = DBUtility.DBProvider.OpenConnection())
                {
                    // Null entries of the JSON array are skipped. JSON that is the literal null
                    // deserializes to null, Where then throws, and the catch below returns false.
                    foreach (ExecutionResult result in JsonConvert.DeserializeObject<List<ExecutionResult>>(json).Where(r => r != null))
                    {
                        using (DbCommand command = connection.CreateCommand())
                        {
                            // INSERT OR REPLACE is SQLite syntax: an existing row that clashes
                            // with a unique constraint of SolutionExecutions is deleted and the
                            // new row inserted.
                            command.CommandText = "INSERT OR REPLACE INTO SolutionExecutions (ExecutionGUID, DeviceID, DeviceInstanceID, SolutionID, SolutionName, Outcome, StartTime, EndTime) "
                                + "VALUES (@guid, @deviceID, @instanceID, @solutionID, @solutionName, @outcome, @start, @end)";
                            AddParameter(command, "@guid", result.ExecutionGUID);
                            AddParameter(command, "@deviceID", result.DeviceID);
                            AddParameter(command, "@instanceID", result.DeviceInstanceID);
                            AddParameter(command, "@solutionID", result.SolutionID);
                            AddParameter(command, "@solutionName", result.SolutionName);
                            AddParameter(command, "@outcome", result.Outcome);
                            // The round-trip format "o" stores the full timestamp as text, with
                            // fractional seconds and any offset or UTC marker.
                            AddParameter(command, "@start", result.StartTime.ToString("o"));
                            AddParameter(command, "@end", result.EndTime.ToString("o"));
                            command.ExecuteNonQuery();
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                LogOut.Error(900000 + RtnCDnaDir.Code, "Solution executions not saved: " + e.Message);
                return false;
            }
        }

        private static void AddParameter(DbCommand command, string name, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            // A null value becomes DBNull.Value, the ADO.NET form of SQL NULL, so a missing field
            // such as SolutionName is stored as NULL.
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        private List<DataRow> Query(string query, string column, object value)
        {
            Dictionary<string, object> condition = new Dictionary<string, object>();
            // With a null column the condition stays empty.
            if (column != null)
            {
                condition.Add(column, value);
            }
            return GetData(query, condition);
        }

        /// <summary>
        /// The rows of the query; none, with the error logged, when the database can't answer.
        /// </summary>
        private List<DataRow> GetData(string query, Dictionary<string, object> condition)
        {
            try
            {
                // A new DataManager is built for each read. Any exception it raises is caught
                // below, so an empty result cannot be told apart from a failed read.
                return new DataManager(DBUtility.DBProvider).GetInformationData(query, condition, false);
            }
            catch (Exception e)
            {
                LogOut.Error(900000 + RtnCDnaDir.Code, "DADiags query failed: " + e.Message);
                return new List<DataRow>();
            }
        }
    }
}
