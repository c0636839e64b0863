using System.Collections.Generic;

namespace DLibCommon
{
    public class ColumnInfo
    {
        public string Name;
        /// <summary>
        /// The column was added for a name a stored row carried, not one of the table's fixed
        /// columns.
        /// </summary>
        public bool IsFlat;
    }

    /// <summary>
    /// The columns of a table.
    /// </summary>
    public class TableInfo
    {
        public readonly List<ColumnInfo> Columns = new List<ColumnInfo>();

        public bool HasCol(string name)
        {
            return GetColNoByName(name) >= 0;
        }

        /// <summary>
        /// The column's index, or -1.
        /// </summary>
        public int GetColNoByName(string name)
        {
            return Columns.FindIndex(c => c.Name == name);
        }
    }

    /// <summary>
    /// A DLib database.
    /// </summary>
    public class DBase
    {
        private readonly string path;

        public DBase(string path)
        {
            this.path = path;
        }

        public DTable GetTable(string tableName)
        {
            return new DTable(path, tableName);
        }
    }
}
