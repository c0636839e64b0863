using System.Collections.Generic;
using System.IO;
using DLibCommon;
using DLibCommon.Row;

namespace DLibConnector
{
    public static class DBaseConnections
    {
        /// <summary>
        /// The connection the console works on.
        /// </summary>
        public static int ActiveConnId = 0;
    }

    /// <summary>
    /// Access to the main database, a SQLite file under Database in the data folder.
    /// </summary>
    public static class DLibAPI
    {
        public static string MainDBasePath
        {
            get { return Path.Combine(new selmcrmi.GlobalConfig().DataFolder, "Database", "main.db"); }
        }

        /// <summary>
        /// The database of the connection; the main database is the only one.
        /// </summary>
        public static DBase GetActiveDB(int connectionId)
        {
            return new DBase(MainDBasePath);
        }

        public static DTable MainDBaseGetTable(string tableName)
        {
            return new DTable(MainDBasePath, tableName);
        }

        public static List<DRow> MainDBaseCreateNRows(string tableName, int count)
        {
            List<DRow> rows = new List<DRow>(count);
            for (int i = 0; i < count; i++)
            {
                rows.Add(new DRow(tableName));
            }
            return rows;
        }
    }
}
