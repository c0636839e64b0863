using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;

namespace EvtMgrs
{
    /// <summary>
    /// The rows waiting to be written to one dashboard cache table. Rows are queued from any
    /// thread and written by the table's maintenance thread.
    /// </summary>
    public class GraphicsCacheObject
    {
        private readonly string tableName;
        private readonly DataTable shape = new DataTable();
        private readonly List<DataRow> queue = new List<DataRow>();

        /// <param name="connection">An open connection to the table's database; the table's
        /// columns are read through it.</param>
        public GraphicsCacheObject(string tableName, SqlCeConnection connection)
        {
            this.tableName = tableName;
            using (SqlCeCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = "SELECT * FROM " + tableName + " WHERE 1 = 0";
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    shape.Load(reader);
                }
            }
            foreach (DataColumn column in shape.Columns)
            {
                column.AllowDBNull = true;
                column.ReadOnly = false;
                column.Unique = false;
                column.AutoIncrement = false;
            }
        }

        /// <summary>
        /// A new row with the table's columns, not yet queued.
        /// </summary>
        public DataRow CreateNewRow()
        {
            lock (queue)
            {
                return shape.NewRow();
            }
        }

        public void AddRowToTable(DataRow row)
        {
            lock (queue)
            {
                queue.Add(row);
            }
        }

        /// <summary>
        /// Inserts the queued rows within the transaction. The rows leave the queue only when all
        /// were inserted; false when an insert fails.
        /// </summary>
        public bool SaveData(SqlCeConnection connection, SqlCeTransaction transaction)
        {
            List<DataRow> rows;
            lock (queue)
            {
                rows = new List<DataRow>(queue);
            }
            try
            {
                List<DataColumn> columns = shape.Columns.Cast<DataColumn>().ToList();
                string sql = String.Format("INSERT INTO {0} ({1}) VALUES ({2})", tableName,
                    String.Join(", ", columns.Select(c => c.ColumnName)), String.Join(", ", columns.Select((c, i) => "@p" + i)));
                foreach (DataRow row in rows)
                {
                    using (SqlCeCommand cmd = connection.CreateCommand())
                    {
                        cmd.Transaction = transaction;
                        cmd.CommandText = sql;
                        for (int i = 0; i < columns.Count; i++)
                        {
                            cmd.Parameters.AddWithValue("@p" + i, row[columns[i]]);
                        }
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Could not save the rows of {0}: {1}", tableName, ex.Message);
                return false;
            }
            lock (queue)
            {
                queue.RemoveRange(0, rows.Count);
            }
            return true;
        }
    }
}
