/*
 * Sets up and inspects the test environment: clearing leftover data, building SQLite files laid
 * out as Oracle servers, filling their AUD$ table, and reading stored events. Execute and Query
 * open a fresh SQLite connection for each call, so nothing is shared between calls but the files
 * on disk. Test parallelization is turned off for the assembly, because every test uses the same
 * folders under the program's base directory. WaitFor lets a test poll for results that other code
 * produces in the background.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Test data: a clean data folder, stand-in Oracle servers and the rows stored in the main
    /// database.
    /// </summary>
    public static class TestData
    {
        /// <summary>
        /// Joins the base directory with the given parts in order; with no parts it yields the base
        /// directory itself.
        /// </summary>
        public static string Folder(params string[] parts)
        {
            return Path.Combine(new[] { AppDomain.CurrentDomain.BaseDirectory }.Concat(parts).ToArray());
        }

        /// <summary>
        /// Removes what earlier tests left: the main database, server settings and servers.
        /// </summary>
        public static void Reset()
        {
            foreach (string folder in new[] { Folder("Data", "Database"), Folder("OracleServers") })
            {
                // Directory.Delete throws on a missing folder, so a first run with nothing to
                // clear still succeeds.
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
            // Unlike the two folders above, this folder must already exist, because GetFiles
            // throws when it is missing; only its .xml files are removed.
            foreach (string file in Directory.GetFiles(Folder("Data", "Operational", "OracleData"), "*.xml"))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// A stand-in Oracle server made by oracle-server.sql; an old server has no NTIMESTAMP#.
        /// </summary>
        public static string CreateOracleServer(string host, string service, bool oldServer = false)
        {
            string path = Folder("OracleServers", host, service + ".db");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string script = File.ReadAllText(Folder("oracle-server.sql"));
            if (oldServer)
            {
                // The first Replace drops the column definition with its trailing comma; the
                // second turns each remaining mention into TIMESTAMP#, so those reads fall on the
                // older column.
                script = script.Replace("\"NTIMESTAMP#\" DATE, ", "").Replace("\"NTIMESTAMP#\"", "\"TIMESTAMP#\"");
            }
            Execute(path, script);
            return path;
        }

        public static void AddAudit(string server, long session, long entry, DateTime time, int action = 100, string user = "SCOTT", byte[] xid = null)
        {
            // The table schema shows whether this is an old server; on a newer one the same time
            // fills both timestamp columns.
            bool hasNTimestamp = Query(server, "PRAGMA table_info(AUD$)").Rows.Cast<DataRow>().Any(r => (string)r["name"] == "NTIMESTAMP#");
            Execute(server, "INSERT INTO AUD$ (SESSIONID, ENTRYID, \"TIMESTAMP#\", " + (hasNTimestamp ? "\"NTIMESTAMP#\", " : "")
                + "USERID, USERHOST, \"ACTION#\", RETURNCODE, SPARE1, XID) VALUES (@s, @e, @t, " + (hasNTimestamp ? "@t, " : "")
                + "@u, 'pc1', @a, 0, @u, @x)",
                "@s", session, "@e", entry, "@t", time.ToString("yyyy-MM-dd HH:mm:ss"), "@u", user, "@a", action, "@x", xid);
        }

        public static void Execute(string path, string sql, params object[] parameters)
        {
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + path))
            using (SqliteCommand cmd = conn.CreateCommand())
            {
                conn.Open();
                cmd.CommandText = sql;
                // Parameters come as name, value pairs, e.g. "@s", 7; null values, such as the
                // default xid, are stored as SQL NULL through DBNull.
                for (int i = 0; i < parameters.Length; i += 2)
                {
                    cmd.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
                }
                cmd.ExecuteNonQuery();
            }
        }

        public static DataTable Query(string path, string sql)
        {
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + path))
            {
                DataTable table = new DataTable();
                new SqliteDataAdapter(sql, conn).Fill(table);
                return table;
            }
        }

        public static DataTable StoredEvents()
        {
            return DLibConnector.DLibAPI.MainDBaseGetTable("events").Select(0);
        }

        /// <summary>
        /// Waits until the condition holds, at most the given seconds.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            // Polls every 10 ms; the final check decides the result, so a condition that turns
            // true right at the deadline still counts, and with zero seconds it is tested twice.
            while (!condition() && DateTime.Now < end)
            {
                Thread.Sleep(10);
            }
            return condition();
        }
    }
}
