// STAND-IN for System.Data.OracleClient: no Oracle server can be had here.
// The "server" is a folder named by the setting "OracleServersFolder" (default: OracleServers
// beside the program) holding one SQLite database per host and service name or SID of the
// connect descriptor: <folder>/<HOST>/<SERVICE>.db. Such a database holds AUD$ and the view
// DBA_AUDIT_TRAIL on it (oracle-server.sql makes one). The Oracle SQL given to it runs after
// TO_DATE(...) becomes its text, "SYS." is dropped and names ending in '#' go in brackets.
// NUMBER columns come back as decimal, DATE ones as DateTime and RAW ones as byte[].
using System.Configuration;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OracleClient
{
    public class OracleConnection : IDisposable
    {
        private readonly string connectionString;

        public OracleConnection(string connectionString)
        {
            this.connectionString = connectionString;
            State = ConnectionState.Closed;
        }

        public ConnectionState State { get; private set; }

        internal SqliteConnection Database { get; private set; }

        public void Open()
        {
            Match host = Regex.Match(connectionString, @"\(HOST=([^)]*)\)", RegexOptions.IgnoreCase);
            Match service = Regex.Match(connectionString, @"\((?:SERVICE_NAME|SID)=([^)]*)\)", RegexOptions.IgnoreCase);
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["OracleServersFolder"] ?? "OracleServers");
            string file = Path.Combine(folder, host.Groups[1].Value, service.Groups[1].Value + ".db");
            if (!host.Success || !service.Success || !File.Exists(file))
            {
                throw new InvalidOperationException("ORA-12514: TNS:listener does not currently know of service requested in connect descriptor");
            }
            Database = new SqliteConnection("Data Source=" + file);
            Database.Open();
            State = ConnectionState.Open;
        }

        public void Close()
        {
            State = ConnectionState.Closed;
            if (Database != null)
            {
                Database.Close();
                Database = null;
            }
        }

        public void Dispose()
        {
            Close();
        }

        internal SqliteCommand CreateCommand(string oracleSql)
        {
            if (State != ConnectionState.Open)
            {
                throw new InvalidOperationException("Connection is not open");
            }
            string sql = Regex.Replace(oracleSql, @"TO_DATE\s*\(\s*('[^']*')\s*,\s*'[^']*'\s*\)", "$1", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bSYS\.", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\b([A-Za-z_][A-Za-z0-9_$]*#)", "[$1]");
            SqliteCommand cmd = Database.CreateCommand();
            cmd.CommandText = sql;
            return cmd;
        }
    }

    public class OracleCommand : IDisposable
    {
        private readonly string sql;
        private readonly OracleConnection connection;

        public OracleCommand(string sql, OracleConnection connection)
        {
            this.sql = sql;
            this.connection = connection;
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand cmd = connection.CreateCommand(sql))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Nothing to release: each call above disposes the command it makes.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class OracleDataAdapter
    {
        private readonly string sql;
        private readonly OracleConnection connection;

        public OracleDataAdapter(string sql, OracleConnection connection)
        {
            this.sql = sql;
            this.connection = connection;
        }

        /// <summary>
        /// Adds the rows one by one, so RowChanged runs for each. Closing the connection from
        /// there ends the fetch with an exception.
        /// </summary>
        public int Fill(DataTable table)
        {
            int count = 0;
            using (SqliteCommand cmd = connection.CreateCommand(sql))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                Type[] types = new Type[reader.FieldCount];
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    string declared = (reader.GetDataTypeName(i) ?? "").ToUpperInvariant();
                    types[i] = declared.StartsWith("NUMBER") ? typeof(decimal)
                        : declared.StartsWith("DATE") || declared.StartsWith("TIMESTAMP") ? typeof(DateTime)
                        : declared.StartsWith("RAW") || declared.StartsWith("BLOB") ? typeof(byte[])
                        : typeof(string);
                    if (!table.Columns.Contains(reader.GetName(i)))
                    {
                        table.Columns.Add(reader.GetName(i), types[i]);
                    }
                }
                while (reader.Read())
                {
                    DataRow row = table.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        object value = reader.GetValue(i);
                        if (value is DBNull)
                        {
                            continue;
                        }
                        row[reader.GetName(i)] = types[i] == typeof(decimal) ? Convert.ToDecimal(value)
                            : types[i] == typeof(DateTime) ? (value is DateTime ? value : DateTime.Parse(value.ToString(), Globalization.CultureInfo.InvariantCulture))
                            : types[i] == typeof(byte[]) ? value
                            : value.ToString();
                    }
                    table.Rows.Add(row);
                    count++;
                    if (connection.State != ConnectionState.Open)
                    {
                        throw new InvalidOperationException("ORA-03113: end-of-file on communication channel");
                    }
                }
            }
            return count;
        }
    }
}
