using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace Start
{
    /// <summary>
    /// The start: one command per part of the program.
    /// </summary>
    public static class Program
    {
        private const string USAGE = "Usage: Program.exe collect <orders.xml>\n"
            + "       Program.exe cache <events.txt>";

        public static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "collect")
            {
                return Collect(args[1]);
            }
            if (args.Length == 2 && args[0] == "cache")
            {
                return Cache(args[1]);
            }
            Console.Error.WriteLine(USAGE);
            return 2;
        }

        /// <summary>
        /// Runs one audit pass of the Oracle collector over the orders file, then prints the
        /// monitor notifications and the events the pass stored.
        /// </summary>
        private static int Collect(string ordersFile)
        {
            DLibCommon.DTable events = DLibConnector.DLibAPI.MainDBaseGetTable("events");
            DataTable before = events.Select(0);
            long lastRowId = before.Rows.Count == 0 ? 0 : Convert.ToInt64(before.Rows[before.Rows.Count - 1]["rowid"]);

            OraCollector.OracleCollector collector = new OraCollector.OracleCollector(ordersFile);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; collector.stopListening = true; };
            collector.Run();

            Console.WriteLine("Monitor notifications:");
            foreach (object notification in Monitorop.MonitorDataManager.GetNotificationObjects())
            {
                Console.WriteLine("  " + notification);
            }
            DataTable stored = events.Select(lastRowId);
            Console.WriteLine("Events stored: {0}", stored.Rows.Count);
            PrintRows(stored);
            return 0;
        }
    
        /// <summary>
        /// Hands the events of the file to the dashboard cache, one line an event:
        /// critical|id|time|computer|rule|table source|security level,
        /// logon|id|time|computer|in work hours|tag|tag...,
        /// network|id|time|computer|user|tag|tag..., service|id|time|computer|tag|tag...
        /// Waits for the cache threads to save them, then prints each cache table.
        /// </summary>
        private static int Cache(string eventsFile)
        {
            EvtMgrs.GraphicsCacheMgr cache = new EvtMgrs.GraphicsCacheMgr();
            foreach (string line in File.ReadAllLines(eventsFile).Where(l => l.Trim().Length > 0))
            {
                string[] f = line.Split('|');
                int id = Int32.Parse(f[1]);
                DateTime time = DateTime.Parse(f[2], CultureInfo.InvariantCulture);
                List<string> tags = f.Skip(5).ToList();
                switch (f[0])
                {
                    case "critical": cache.AddImportantEvent(id, time, f[3], f[4], f[5], Int32.Parse(f[6])); break;
                    case "logon": cache.AddLogonEvent(id, time, f[3], Boolean.Parse(f[4]), tags); break;
                    case "network": cache.AddNetworkEvent(id, time, f[3], f[4], tags); break;
                    case "service": cache.AddServiceEvent(id, time, f[3], f.Skip(4).ToList()); break;
                    default: Console.Error.WriteLine("Unknown event kind: " + f[0]); return 2;
                }
            }
            Console.WriteLine("Waiting for the cache threads to save (up to 30 s)...");
            Thread.Sleep(32000);
            foreach (string table in new[] { "cache_critical_events", "cache_logons", "cache_netfiltering", "cache_services", "cache_nsm" })
            {
                Console.WriteLine(table + ":");
                using (SqlCeConnection conn = new SqlCeConnection("Data Source=" + EvtMgrs.Config.DataFolder_OperationalDashboard + @"\" + table + ".sdf"))
                {
                    conn.Open();
                    using (SqlCeCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "SELECT * FROM " + table;
                        DataTable rows = new DataTable();
                        rows.Load(cmd.ExecuteReader());
                        PrintRows(rows);
                    }
                }
            }
            return 0;
        }

        private static void PrintRows(DataTable rows)
        {
            foreach (DataRow row in rows.Rows)
            {
                Console.WriteLine("  " + String.Join("; ", rows.Columns.Cast<DataColumn>()
                    .Where(c => c.ColumnName != "rowid" && !(row[c] is DBNull))
                    .Select(c => c.ColumnName + "=" + (row[c] is DateTime ? ((DateTime)row[c]).ToString("yyyy-MM-dd HH:mm:ss") : row[c]))));
            }
        }
    }
}
