using System;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using IXVEVO.Vision.Dirctr.DNA;
using IXVEVO.Vision.MgrInf.DBCom;

namespace IXVEVO.Vision.MgrInf.PDB.SqLite
{
    /// <summary>
    /// Connects to DADiags in the program's local application data folder.
    /// </summary>
    public class SQLiteDatabaseProvider : IDataBaseProvider
    {
        private readonly string databaseFile;

        /// <summary>
        /// A provider of DADiags in &lt;LocalApplicationData&gt;/IXVEVO/VALNOREN.
        /// </summary>
        public SQLiteDatabaseProvider()
        {
            databaseFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                DNAConstants.MANUFACTURER, DNAConstants.APP_NAME, DNAConstants.DB_FILE_NAME);
        }

        /// <inheritdoc/>
        public DbConnection OpenConnection()
        {
            SQLiteConnection connection = new SQLiteConnection("Data Source=" + databaseFile + ";Version=3;");
            connection.Open();
            return connection;
        }
    }
}
