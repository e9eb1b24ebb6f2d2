using System;
using System.Collections.Generic;
using IXVEVO.Vision.MgrInf;
using IXVEVO.Vision.MgrInf.DBCom;
using IXVEVO.Vision.MgrInf.PDB.SqLite;
using IXVEVO.Vision.Utils.Logging;
using System.IO;
using IXVEVO.Vision.Utils.MgrTran;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using SharpCompress.Archives;
using SharpCompress.Common;

namespace IXVEVO.Vision.Dirctr.DNA
{
    #region DBUpdater
    class DBUpdater
    {
        /// <summary>
        /// This one static logger is shared. Each constructor call adds its handlers again, so with
        /// N instances every event runs N times and the handlers keep the instances alive.
        /// </summary>
        private static ILogger LogOut = new LoggerEngine("IXVEVO.Vision.Dirctr.DNA.Director");

        private LoggerEventSvc logEventSndr = null;

        private static DataManager DM = null;

        /// <summary>
        /// Gets coresponding LogItem for output result
        /// </summary>
        public static LogItem ResultItem { get; private set; }

        /// <summary>
        /// Static initializers run in textual order, so this call runs after LogOut and DM are set
        /// and before the constructor. It fills _dbProvider and DM once per process, and every
        /// DBUpdater shares them.
        /// </summary>
        private static IDataBaseProvider _dbProvider = SetupDBConnection();
        private string appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DNAConstants.MANUFACTURER, DNAConstants.APP_NAME);
        private string storageSubPath = DNAConstants.STORAGE;
        private string archiveSubPath = DNAConstants.ARCHIVE;
        private Dictionary<string, string> updateTables = new Dictionary<string, string>();
        private Dictionary<string, List<DataRow>> updateInfo = new Dictionary<string, List<DataRow>>();
        private bool foundOriginalDB = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public DBUpdater()
        {
            // create event sender
            logEventSndr = new LoggerEventSvc();

            // link logger event from logger's event to logger aggeration event
            //OnResult is defined below
            LogOut.EventSender.Result += new LoggerEventHandler(OnResult);
            // OnNotify is defined below
            LogOut.EventSender.Notify += new LoggerEventHandler(OnNotify);
            // OnError is defined below
            LogOut.EventSender.Error += new LoggerEventHandler(OnError);

            // OnWarning is defined below
            LogOut.EventSender.Warning += new LoggerEventHandler(OnWarning);
        }

        /// <summary>
        /// method to check the appData path for a zip containing an update
        /// </summary>
        /// <returns></returns>
        public bool checkUpdate()
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering checkUpdate()");
            LogOut.Notify(700000 + RtnCDnaDir.Code, "Checking for update files...");
            LogOut.Dbg1(800000 + RtnCDnaDir.Code, "checking for dddwupkg.zip file in LocalAppData...");
            // check for the appData path for a dddwupkg.zip file
            if (File.Exists(Path.Combine(appDataPath, DNAConstants.UPDATE_PACKAGE)))
            {
                LogOut.Normal(5000000 + RtnCDnaDir.Code, "Found dddwupkg.zip in " + appDataPath + ". Scheduling DB update.");
                return true;
            }
            else
            {
                LogOut.Error(900000 + RtnCDnaDir.Code,
                        string.Format(TranslationManager.GetDisplayMessage("Info_Error_UpdatePackageNotFound"), appDataPath));
                return false;
            }
        }

        /// <summary>
        /// UpdateDB replaces the DADiags file with a new version from the package file.
        /// </summary>
        /// <returns>a boolean true for successful DB replacement.</returns>
        /// <remarks>
        /// Reads the dynamic tables from an existing DADiags file, extracts the update package,
        /// archives the old DADiags file to the archive folder under the naming convention
        /// DADiags-yymmdd-hhmmss, moves the new DADiags file in place and writes the stored
        /// dynamic data back to it.
        /// </remarks>
        public bool UpdateDB(bool forceOverwrite)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering UpdateDB()");

            string storagePath;
            string archivePath;

            ResultItem = LogOut.Notify(700000 + RtnCDnaDir.Code, "Starting UpdateDB process...");
            

            #region Backup dynamic DB info, if existing DADiags file.
            // Dynamic rows are read before extraction, while the old DADiags file is still in
            // place. The package overwrites files in appDataPath, so reading afterwards could
            // return the packaged data instead.
            if (File.Exists(Path.Combine(appDataPath, DNAConstants.DB_FILE_NAME)) && !forceOverwrite)
            {
                foundOriginalDB = true;
                LogOut.Normal(500000 + RtnCDnaDir.Code, "Reading Dynamic Tables...");

                // The DynamicTables setting holds "table,column" pairs separated by ';', for
                // example "A,Id;B,Key". A missing setting throws here, and so does an entry
                // without a comma. A repeated table name throws from Add, and so does a second
                // call on the same instance, because updateTables is never cleared.
                foreach (string tables in new List<string>(ConfigurationManager.AppSettings["DynamicTables"].Split(';')))
                {
                    var pair = tables.Split(',');
                    updateTables.Add(pair[0], pair[1]);
                }

                foreach (KeyValuePair<string, string> table in updateTables)
                {
                    List<DataRow> resultInfo = new List<DataRow>();

                    string query = "SELECT * FROM " + table.Key;
                    Dictionary<string, object> condition = new Dictionary<string, object>();
                    // The condition asks for rows whose named column is ">=0". How the string is
                    // applied depends on DataManager.GetInformationData.
                    condition.Add(table.Value, ">=0");
                    resultInfo = DM.GetInformationData(query, condition, false);
                    updateInfo.Add(table.Key, resultInfo);
                    LogOut.Dbg1(800000 + RtnCDnaDir.Code, string.Format("Read dynamic table {0}. {1} records found.", table, resultInfo.Count));
                }// end of foreach(KeyValuePair<string, string> table in updateTables
            }
            // for debuggin purposes, force the update, overwrite the existing DB and go with the one in the new package.
            else if (forceOverwrite)
            {
                LogOut.Normal(500000 + RtnCDnaDir.Code, "Forcing an Overwrite.");
                // With forceOverwrite the old file is deleted and no rows are kept, so
                // foundOriginalDB stays false and nothing is written back.
                if (File.Exists(Path.Combine(appDataPath, DNAConstants.DB_FILE_NAME)))
                {
                    LogOut.Normal(500000 + RtnCDnaDir.Code, "DB exists, Deleting and moving to extracting the new one.");
                    File.Delete(Path.Combine(appDataPath, DNAConstants.DB_FILE_NAME));
                }
            }
            else
            {
                LogOut.Normal(500000 + RtnCDnaDir.Code, string.Format("{0} not found. Moving to extract file.", DNAConstants.DB_FILE_NAME));
            }

            #endregion
            // extract the DADiags file from the new package. If everything checks out, we'll put it in place later.
            ExtractPackageFiles(DNAConstants.UPDATE_PACKAGE);
            // check the storage and archive paths and create them if they don't exist.
            storagePath = Path.Combine(appDataPath, storageSubPath);
            archivePath = Path.Combine(appDataPath, archiveSubPath);
            if (!Directory.Exists(appDataPath))
            {
                LogOut.Dbg1(800000 + RtnCDnaDir.Code, "Missing " + appDataPath + " directory.  creating directory structure.");
                Directory.CreateDirectory(appDataPath);
                Directory.CreateDirectory(storagePath);
                Directory.CreateDirectory(archivePath);
            }
            else
            {
                if (!Directory.Exists(storagePath))
                {
                    LogOut.Dbg1(800000 + RtnCDnaDir.Code, "Missing storage directory. Creating...");
                    Directory.CreateDirectory(storagePath);
                }
                if (!Directory.Exists(archivePath))
                {
                    LogOut.Dbg1(800000 + RtnCDnaDir.Code, "Missing archive directory. Creating...");
                    Directory.CreateDirectory(archivePath);
                }
            }

            string oldArchivedDBPath = Path.Combine(archivePath, DNAConstants.DB_FILE_NAME);
            string oldDADiagsPath = Path.Combine(appDataPath, DNAConstants.DB_FILE_NAME);
            string newDADiagsPath = Path.Combine(appDataPath, "NewDADiags");
            FileInfo newDB = new FileInfo(newDADiagsPath);
            //if there's already a DADiags file here, archive it.
            if (File.Exists(oldDADiagsPath))
            {
                //check to see if we have a file name (in upper case) to extract
                if (File.Exists(newDADiagsPath))
                {
                    LogOut.Notify(700000 + RtnCDnaDir.Code, "Found " + newDADiagsPath + ". Archiving liveDB in archive directory.");
                    // The archive name takes a local-time stamp, for example
                    // DADiags-240131-142305. File.Copy without overwrite throws if two updates run
                    // in the same second.
                    var date = DateTime.Now.ToString("yyMMdd'-'HHmmss");

                    // The live file is copied before it is deleted, so the archived copy exists
                    // before the replacement starts.
                    File.Copy(oldDADiagsPath, oldArchivedDBPath + "-" + date);
                    LogOut.Normal(500000 + RtnCDnaDir.Code, "Copied " + oldDADiagsPath + " to " + oldArchivedDBPath + "-" + date + ".");
                    File.Delete(oldDADiagsPath);
                    LogOut.Normal(500000 + RtnCDnaDir.Code, "removing " + oldDADiagsPath + " for replacement.");

                    LogOut.Normal(500000 + RtnCDnaDir.Code, "replacing liveDB with new DADiags DB file.");
                    // The move throws if NewDADiags was not extracted. The old DADiags has already
                    // been deleted by then, leaving only the archived copy.
                    newDB.MoveTo(oldDADiagsPath);
                }
                else
                {
                    // DADiags exists but the package held no NewDADiags, so the live DB stays.
                    LogOut.Normal(500000 + RtnCDnaDir.Code, newDADiagsPath + " doesn't exist, keeping " + oldDADiagsPath + ".");
                }
            }
            else
            {
                LogOut.Normal(500000 + RtnCDnaDir.Code, oldDADiagsPath + " doesn't exist, copying new file as " + oldDADiagsPath + ".");
                newDB.MoveTo(oldDADiagsPath);
            }

            // Rows are written only after the new file is in place, because
            // InsertDataintoDBDirectly always opens appDataPath\DADiags.
            if (foundOriginalDB)
            {
                WriteDynamicDataToDB(updateInfo, updateTables);
            }
            LogOut.Notify(700000 + RtnCDnaDir.Code, "Exiting update Process.");
            // Returns true on every path that ends without an exception. The result of
            // WriteDynamicDataToDB is ignored.
            return true;
        }

        /// <summary>
        /// Writes dynamic data from one version of the DB to another in preparation for deploying the new DB file.
        /// </summary>
        /// <param name="updateInfo">Stored data from the current dadiags table for the dynamic tables named in the VALNOREN.dll.config file.</param>
        /// <param name="updateTables"></param>
        /// <returns></returns>
        private bool WriteDynamicDataToDB(Dictionary<string, List<DataRow>> updateInfo, Dictionary<string, string> updateTables)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering WriteDynamicDataToDB()");
            bool insertFinished = false;
            // The return value reflects only the last row inserted. Every earlier result is
            // overwritten, and the method returns false when no rows exist.
            foreach (KeyValuePair<string, List<DataRow>> kp in updateInfo)
            {
                String TableName = kp.Key;
                // Every table in updateInfo must also be a key in updateTables, or the indexer
                // throws. UpdateDB fills both from the same loop.
                String ColumnName = updateTables[TableName];
                List<DataRow> ReplaceRow = kp.Value;
                LogOut.Dbg1(800000 + RtnCDnaDir.Code, "inserting Data into " + TableName + ".");

                foreach (DataRow Row in ReplaceRow)
                {
                    Dictionary<string, object> Data = new Dictionary<string, object>();

                    // INSERT OR REPLACE lets a stored row replace a packaged row that has the same
                    // primary key or unique value, instead of failing on the conflict.
                    string insertDynamicDataQuery = "INSERT OR REPLACE INTO " + TableName;

                    string columnString = "(";
                    string valuesString = "VALUES(";

                    // Column names come from the source DataTable. A column that no longer exists
                    // in the new schema makes the command fail.
                    for (int i = 0; i < Row.Table.Columns.Count; ++i)
                    {
                        if (i != 0)
                        {
                            columnString += ", ";
                            valuesString += ", ";
                        }

                        columnString += Row.Table.Columns[i].ToString();

                        // Each value is bound as it was read, so NULL, numbers, text and blobs are
                        // written back unchanged. Parameters are named @p0, @p1 and so on, by
                        // column position, so each name matches its slot in the VALUES list.
                        Data.Add("@p" + i, Row.ItemArray[i]);
                        valuesString += "@p" + i;
                    }
                    columnString += ") ";
                    valuesString += ")";
                    insertDynamicDataQuery += columnString + valuesString;
                 
                    insertFinished = InsertDataintoDBDirectly(insertDynamicDataQuery, Data);
                }

                LogOut.Dbg1(800000 + RtnCDnaDir.Code, string.Format("{0} rows processed for {1}.", ReplaceRow.Count, TableName));

            }//end of foreach KeyValuePair<string, List<DataRow>> kp in updateInfo){
            return insertFinished;
        }//end of WriteDynamicDataToDB()

        /// <summary>
        /// Going to try to write directly to the newly imported DADiags database so that we go take care of the field types
        /// in an easier way.
        /// </summary>
        /// <param name="query"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private bool InsertDataintoDBDirectly(string query, Dictionary<string, object> parameters)
        { 
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering InsertDataintoDBDirectly()");
            string target = Path.Combine(appDataPath, DNAConstants.DB_FILE_NAME);

            // A new connection is opened and disposed for every row, with no transaction spanning
            // the rows.
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + target + ";Version=3;"))
            {
                // Open the SQLite Database
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(connection))
                {
                    command.CommandText = query;
                    foreach (KeyValuePair<string, object> parameter in parameters)
                    {
                        command.Parameters.AddWithValue(parameter.Key, parameter.Value);
                    }

                    // Reports true when at least one row was affected. A replace that deletes and
                    // reinserts a row still counts as affected.
                    if(command.ExecuteNonQuery() > 0){
                        return true;
                    }else{
                        return false; 
                    }
                }
            }
        }  

        /// <summary>
        /// This performs any Extractions that we need to do in the update package. All files of the package
        /// are extracted to the app data path.
        /// </summary>
        /// <param name="archiveFileName"></param>
        /// <returns></returns>
        private bool ExtractPackageFiles(string archiveFileName)
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering ExtractPackageFiles()");
            string outputPath = appDataPath;
            string archivePath = Path.Combine(appDataPath, archiveFileName);

            if (System.IO.File.Exists(archivePath))
            {
                LogOut.Dbg1(800000 + RtnCDnaDir.Code, "Extracting " + archivePath + ". to " + outputPath + ".");
                string outputFullPath = Path.GetFullPath(outputPath);
                // The trailing separator keeps the prefix check from accepting a sibling folder
                // whose name only starts with the same text.
                if (!outputFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    outputFullPath += Path.DirectorySeparatorChar;
                }
                // The archive format is detected by SharpCompress, so the fixed ".zip" name does
                // not limit the format. The archive is disposed even if an entry throws.
                using var archive = SharpCompress.Archives.ArchiveFactory.Open(archivePath);
                foreach(IArchiveEntry entry in archive.Entries)
                {
                    //split out the files from any directores within.
                    if (!entry.IsDirectory)
                    {
                        // Resolves each entry key against the output folder with a trailing
                        // separator. An entry whose full path does not start with that folder is
                        // logged and skipped, so keys with ".." cannot write outside appDataPath.
                        // A null key resolves to the folder itself.
                        string entryFullPath = Path.GetFullPath(Path.Combine(outputFullPath, entry.Key ?? string.Empty));
                        if (!entryFullPath.StartsWith(outputFullPath, StringComparison.OrdinalIgnoreCase))
                        {
                            LogOut.Error(900000 + RtnCDnaDir.Code, "Skipping package entry " + entry.Key + " outside of " + outputPath + ".");
                            continue;
                        }
                        // ExtractFullPath keeps the folders inside the package, and Overwrite
                        // replaces files already in appDataPath, including a leftover NewDADiags.
                        entry.WriteToDirectory(outputPath,
                            new ExtractionOptions()
                            {
                                ExtractFullPath = true,
                                Overwrite = true
                            });
                    }
                }
            }

            // Returns true even when the package file does not exist. UpdateDB also ignores the
            // result.
            return true;
        }

        /// <summary>
        /// A method to compute the SHA256 hash of a file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>The file name followed by the printable SHA256 hash</returns>
        private string CheckSHA256(string fileName)
        {
            // Returns an empty string when the file is missing or cannot be opened. Otherwise it
            // returns "name: " followed by the hash digits.
            string sha;
            sha = string.Empty;
            if (System.IO.File.Exists(fileName))
            {
                System.IO.FileInfo feInfo = new System.IO.FileInfo(fileName);
                using (System.Security.Cryptography.SHA256 sha256 = System.Security.Cryptography.SHA256.Create())
                {
                    try
                    {
                        // FileMode.Open with the default access asks for read and write, so a
                        // read-only file or a file locked by another process lands in the catch
                        // blocks.
                        using (System.IO.FileStream fileStream = feInfo.Open(System.IO.FileMode.Open))
                        {
                            fileStream.Position = 0;
                            byte[] hashValue = sha256.ComputeHash(fileStream);
                            sha = feInfo.Name + ": ";
                            sha += PrintByteArray(hashValue);
                            fileStream.Close();
                        }
                    }
                    catch (System.IO.IOException e)
                    {
                        LogOut.Normal(500000, "I/O Exception: " + e.Message);
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        LogOut.Normal(500000, "Access Exception: " + e.Message);
                    }
                }//end of using (System.Security.Cryptography.SHA256 sha256 = System.Security.Cryptography.SHA256.Create())
            }
            else
            {
                LogOut.Normal(500000, "Could not find file: " + fileName + ".");
            }
            return sha;
        }

        /// <summary>
        /// method to turn the bytes of a hash into a printable value. 
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static string PrintByteArray(byte[] array)
        {
            string sha = string.Empty;
            for (int i = 0; i < array.Length; i++)
            {
                // Each byte is written in decimal with no padding, and a space follows every
                // fourth byte. For example 1,2,3,4,255 gives "1234 255". Different byte sequences
                // can print the same text, because the digits run together within each group.
                sha += $"{array[i]}";
                if ((i % 4) == 3)
                    sha += " ";
            }
            return sha;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the logger event sender.
        /// </summary>
        /// <value>The logger event sender.</value>
        public LoggerEventSvc LogEventSender
        {
            get { return logEventSndr; }
            set { logEventSndr = value; }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Set return event
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="lea">Lea.</param>
        private void OnResult(object sender, LoggerEventArgs lea)
        {
            logEventSndr.OnResult(lea);
        }

        /// <summary>
        /// Set notify event
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="lea">Lea.</param>
        private void OnNotify(object sender, LoggerEventArgs lea)
        {
            // When a "SolutionComplete" notification arrives, the pending solution executions are
            // saved. The list is cleared only after a save that succeeds, so a failed save keeps
            // the entries for the next attempt.
            if (lea.ResultItem.LogMessage == "SolutionComplete")
            {
                if (DirectorData.GetInstance().SolutionHdlr.SaveSolutionExecutionToDB() == true)
                {
                    DirectorData.GetInstance().SolutionHdlr.saveList.Clear();
                }
            }
        }

        /// <summary>
        /// Set error event
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="lea">Lea.</param>
        private void OnError(object sender, LoggerEventArgs lea)
        {
        }

        /// <summary>
        /// Set warning event
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="lea">Lea.</param>
        private void OnWarning(object sender, LoggerEventArgs lea)
        {
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Setups the DB connection.
        /// </summary>
        public static IDataBaseProvider SetupDBConnection()
        {
            LogOut.Dbg3(800000 + RtnCDnaDir.Code, "Entering SetupDBConnection()");
            try
            {
                // Whichever is already set is reused. A later call only re-registers the provider
                // with DBUtility.
                if (_dbProvider == null)
                {
                    _dbProvider = new SQLiteDatabaseProvider();
                    LogOut.Dbg2(800000 + RtnCDnaDir.Code, "New SQLite provider created.");
                }

                DBUtility.SetDBProvider(_dbProvider);

                if (DM == null)
                {
                    DM = new DataManager(_dbProvider);
                    LogOut.Dbg2(800000 + RtnCDnaDir.Code, "New Data Manager created.");
                }
            }
            catch (Exception e)
            {
                ResultItem = LogOut.Error(900000 + RtnCDnaDir.Code,
                    "Can't setup database due to " + e.Message);
            }

            return _dbProvider;
        }

        #endregion

    }//end of class DBUpdater
    #endregion //DBUpdater
}
