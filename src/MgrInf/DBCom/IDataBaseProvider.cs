using System.Data.Common;

namespace IXVEVO.Vision.MgrInf.DBCom
{
    /// <summary>
    /// Opens connections to the database.
    /// </summary>
    public interface IDataBaseProvider
    {
        /// <summary>
        /// A new, open connection.
        /// </summary>
        DbConnection OpenConnection();
    }

    /// <summary>
    /// Holds the provider the program's queries go through.
    /// </summary>
    public static class DBUtility
    {
        /// <summary>
        /// The provider set last.
        /// </summary>
        public static IDataBaseProvider DBProvider { get; private set; }

        /// <summary>
        /// Sets the provider.
        /// </summary>
        public static void SetDBProvider(IDataBaseProvider provider)
        {
            DBProvider = provider;
        }
    }
}
