// STAND-IN for System.Data.SqlServerCe (SQL Server Compact), which is Windows-only.
// The .sdf file named by "Data Source=" in the connection string is a SQLite database; Open
// fails when the file is missing or is not a database. CONVERT(datetime, '<text>', 120) in the
// SQL given to it becomes the same date as SQLite text, so dates compare as T-SQL's do.
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public enum CommitMode
    {
        Deferred,
        Immediate
    }

    public class SqlCeConnection : IDisposable
    {
        private readonly string file;
        private SqliteConnection database;

        public SqlCeConnection(string connectionString)
        {
            Match source = Regex.Match(connectionString, @"Data Source\s*=\s*([^;]*)", RegexOptions.IgnoreCase);
            file = source.Groups[1].Value.Trim().Replace('\\', Path.DirectorySeparatorChar);
            State = ConnectionState.Closed;
        }

        public ConnectionState State { get; private set; }

        /// <summary>
        /// A missing file here throws InvalidOperationException, while SQL Server Compact throws
        /// SqlCeException.
        /// </summary>
        public void Open()
        {
            if (!File.Exists(file))
            {
                throw new InvalidOperationException("The database file cannot be found. [ Data Source = " + file + " ]");
            }
            SqliteConnection opened = new SqliteConnection("Data Source=" + file);
            opened.Open();
            try
            {
                using (SqliteCommand check = opened.CreateCommand())
                {
                    check.CommandText = "SELECT COUNT(*) FROM sqlite_master";
                    check.ExecuteScalar();
                }
            }
            catch (Exception)
            {
                opened.Close();
                throw;
            }
            database = opened;
            State = ConnectionState.Open;
        }

        public void Close()
        {
            if (database != null)
            {
                database.Close();
                database = null;
            }
            State = ConnectionState.Closed;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// The isolation level is ignored; the SQLite transaction uses its own default locking.
        /// </summary>
        public SqlCeTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            return new SqlCeTransaction(database.BeginTransaction());
        }

        public SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand(database.CreateCommand());
        }
    }

    public class SqlCeTransaction : IDisposable
    {
        internal readonly SqliteTransaction Inner;

        internal SqlCeTransaction(SqliteTransaction inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// The mode is ignored and the commit is always written at once, while Deferred in SQL
        /// Server Compact lets the flush to disk happen later.
        /// </summary>
        public void Commit(CommitMode mode)
        {
            Inner.Commit();
        }

        /// <summary>
        /// An uncommitted transaction is rolled back.
        /// </summary>
        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public class SqlCeParameterCollection
    {
        private readonly SqliteParameterCollection inner;

        internal SqlCeParameterCollection(SqliteParameterCollection inner)
        {
            this.inner = inner;
        }

        public void AddWithValue(string name, object value)
        {
            inner.AddWithValue(name, value);
        }
    }

    public class SqlCeCommand : IDisposable
    {
        private readonly SqliteCommand inner;

        internal SqlCeCommand(SqliteCommand inner)
        {
            this.inner = inner;
            Parameters = new SqlCeParameterCollection(inner.Parameters);
        }

        public string CommandText { get; set; }

        public SqlCeParameterCollection Parameters { get; private set; }

        public SqlCeTransaction Transaction { get; set; }

        public int ExecuteNonQuery()
        {
            Prepare();
            return inner.ExecuteNonQuery();
        }

        public IDataReader ExecuteReader()
        {
            Prepare();
            return inner.ExecuteReader();
        }

        public void Dispose()
        {
            inner.Dispose();
        }

        private void Prepare()
        {
            inner.Transaction = Transaction != null ? Transaction.Inner : null;
            inner.CommandText = Regex.Replace(CommandText, @"CONVERT\s*\(\s*datetime\s*,\s*'([^']*)'\s*,\s*120\s*\)",
                m => "'" + DateTime.ParseExact(m.Groups[1].Value, new[] { "yyyy-M-d H:m:s", "yyyy-M-d" }, CultureInfo.InvariantCulture, DateTimeStyles.None)
                    .ToString("yyyy-MM-dd HH:mm:ss") + "'", RegexOptions.IgnoreCase);
        }
    }
}
