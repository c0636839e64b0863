/*
 * Stores and reads the rows of one named table in a SQLite file. Every call opens its own
 * connection through Open, which creates the folder and the table (with its fixed columns, or a
 * single id column) when they are missing. All calls of every instance run under one static lock.
 * Insert adds a column for any name a row carries that the table lacks, then inserts the rows in
 * one transaction; Select and LastRowId let a reader fetch the rows after a known row id; Info
 * reports the columns and which are flat.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DLibCommon.Interfaces;
using DLibCommon.Row;
using Mono.Data.Sqlite;

namespace DLibCommon
{
    /// <summary>
    /// A table of a DLib database kept in SQLite. The table's fixed columns are created with it;
    /// any other column a stored row carries is added as a flat column.
    /// </summary>
    public class DTable : IDTable
    {
        /// <summary>
        /// The fixed columns of each table and their SQLite types.
        /// </summary>
        public static readonly Dictionary<string, string[][]> FixedColumns = new Dictionary<string, string[][]>
        {
            { "events", new[]
                {
                    new[] { "log format", "TEXT" }, new[] { "log name", "TEXT" }, new[] { "event id", "INTEGER" },
                    new[] { "date", "DATETIME" }, new[] { "time", "DATETIME" }, new[] { "monitored machine", "TEXT" },
                    new[] { "importance", "INTEGER" }, new[] { "in work hours", "INTEGER" }
                }
            },
            { "audit", new[] { new[] { "time", "DATETIME" }, new[] { "user", "TEXT" }, new[] { "operation", "INTEGER" }, new[] { "text", "TEXT" } } }
        };

        /// <summary>
        /// Static, so it serializes access to every table and database file, not only this
        /// instance's.
        /// </summary>
        private static readonly object sync = new object();
        private readonly string path;

        public DTable(string databasePath, string tableName)
        {
            path = databasePath;
            Name = tableName;
        }

        public string Name { get; private set; }

        /// <summary>
        /// The table's columns in order, fixed columns first.
        /// </summary>
        public TableInfo Info
        {
            get
            {
                TableInfo info = new TableInfo();
                lock (sync)
                {
                    using (SqliteConnection conn = Open())
                    {
                        string[][] fixedColumns;
                        FixedColumns.TryGetValue(Name, out fixedColumns);
                        // A column is flat when it is not a fixed column of this table; for a
                        // table without fixed columns, every column is flat, id included.
                        info.Columns.AddRange(ReadColumnNames(conn).Select(n => new ColumnInfo
                        {
                            Name = n,
                            IsFlat = fixedColumns == null || !fixedColumns.Any(c => c[0] == n)
                        }));
                    }
                }
                return info;
            }
        }

        /// <summary>
        /// Stores the rows in one transaction. Byte values are stored as the value they hold.
        /// </summary>
        public void Insert(IEnumerable<DRow> rows)
        {
            lock (sync)
            {
                using (SqliteConnection conn = Open())
                {
                    // Read once and extended as columns are added, so a name new to several rows
                    // is added only once.
                    List<string> columns = ReadColumnNames(conn);
                    using (SqliteTransaction tx = conn.BeginTransaction())
                    {
                        foreach (DRow row in rows)
                        {
                            foreach (string name in row.Values.Keys.Where(n => !columns.Contains(n)).ToList())
                            {
                                // Added with no declared type, so SQLite keeps each value in the
                                // type it was given. It runs inside the transaction, so an
                                // exception before Commit rolls back the added columns along with
                                // the rows.
                                Execute(conn, tx, "ALTER TABLE " + Quote(Name) + " ADD COLUMN " + Quote(name));
                                columns.Add(name);
                            }
                            using (SqliteCommand cmd = conn.CreateCommand())
                            {
                                cmd.Transaction = tx;
                                List<string> names = row.Values.Keys.ToList();
                                // Each row gets its own statement naming only its own columns, so
                                // rows with differing keys can share one call; values bind as @p0,
                                // @p1 and so on in key order.
                                cmd.CommandText = String.Format("INSERT INTO {0} ({1}) VALUES ({2})", Quote(Name),
                                    String.Join(", ", names.Select(Quote)), String.Join(", ", names.Select((n, i) => "@p" + i)));
                                for (int i = 0; i < names.Count; i++)
                                {
                                    object value = row.Values[names[i]];
                                    byte[] bytes = value as byte[];
                                    // A byte array in valid tagged form is stored as the value it
                                    // holds, so 2,7,0,0,0 is stored as the integer 7; any other
                                    // byte array is stored as it is.
                                    cmd.Parameters.AddWithValue("@p" + i, bytes != null ? (ByteConverter.FromByteArray(bytes) ?? bytes) : value);
                                }
                                cmd.ExecuteNonQuery();
                            }
                        }
                        tx.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// The rows stored after the given row id, with their row id in the column "rowid".
        /// </summary>
        public DataTable Select(long afterRowId)
        {
            lock (sync)
            {
                using (SqliteConnection conn = Open())
                using (SqliteCommand cmd = conn.CreateCommand())
                {
                    // The rowid comes first; when afterRowId is LastRowId's earlier result, this
                    // returns only the rows added since.
                    cmd.CommandText = "SELECT rowid, * FROM " + Quote(Name) + " WHERE rowid > @after ORDER BY rowid";
                    cmd.Parameters.AddWithValue("@after", afterRowId);
                    DataTable table = new DataTable(Name);
                    new SqliteDataAdapter(cmd).Fill(table);
                    return table;
                }
            }
        }

        /// <summary>
        /// The id of the last stored row; 0 for an empty table.
        /// </summary>
        public long LastRowId()
        {
            lock (sync)
            {
                using (SqliteConnection conn = Open())
                using (SqliteCommand cmd = conn.CreateCommand())
                {
                    // MAX is NULL for an empty table, and IFNULL turns that into 0.
                    cmd.CommandText = "SELECT IFNULL(MAX(rowid), 0) FROM " + Quote(Name);
                    return Convert.ToInt64(cmd.ExecuteScalar());
                }
            }
        }

        private SqliteConnection Open()
        {
            // Creates the database folder if it is missing; it does nothing when the folder
            // exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            SqliteConnection conn = new SqliteConnection("Data Source=" + path);
            conn.Open();
            string[][] fixedColumns;
            if (!FixedColumns.TryGetValue(Name, out fixedColumns))
            {
                fixedColumns = new string[0][];
            }
            // IF NOT EXISTS leaves an existing table and its columns unchanged, so this runs on
            // every open.
            Execute(conn, null, String.Format("CREATE TABLE IF NOT EXISTS {0} ({1})", Quote(Name),
                fixedColumns.Length == 0 ? "id INTEGER PRIMARY KEY" : String.Join(", ", fixedColumns.Select(c => Quote(c[0]) + " " + c[1]))));
            return conn;
        }

        private List<string> ReadColumnNames(SqliteConnection conn)
        {
            List<string> names = new List<string>();
            using (SqliteCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "PRAGMA table_info(" + Quote(Name) + ")";
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        names.Add(reader.GetString(1));
                    }
                }
            }
            return names;
        }

        private static void Execute(SqliteConnection conn, SqliteTransaction tx, string sql)
        {
            using (SqliteCommand cmd = conn.CreateCommand())
            {
                cmd.Transaction = tx;
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        private static string Quote(string name)
        {
            // Wraps the name in double quotes and doubles any quotes inside it, so a"b becomes
            // "a""b".
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
