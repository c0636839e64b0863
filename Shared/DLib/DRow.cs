using System.Collections.Generic;

namespace DLibCommon.Row
{
    /// <summary>
    /// One row to store in a table of the main database: column name to value.
    /// </summary>
    public class DRow
    {
        public readonly string TableName;
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public DRow(string tableName)
        {
            TableName = tableName;
        }

        public void SetValue(string columnName, object value)
        {
            Values[columnName] = value;
        }
    }
}
