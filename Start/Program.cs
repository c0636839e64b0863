using System;
using System.Data;
using System.Linq;

namespace Start
{
    /// <summary>
    /// The start: one command per part of the program.
    /// </summary>
    public static class Program
    {
        private const string USAGE = "Usage: Program.exe collect <orders.xml>";

        public static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "collect")
            {
                return Collect(args[1]);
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
            foreach (DataRow row in stored.Rows)
            {
                Console.WriteLine("  " + String.Join("; ", stored.Columns.Cast<DataColumn>()
                    .Where(c => c.ColumnName != "rowid" && !(row[c] is DBNull))
                    .Select(c => c.ColumnName + "=" + (row[c] is DateTime ? ((DateTime)row[c]).ToString("yyyy-MM-dd HH:mm:ss") : row[c]))));
            }
            return 0;
        }
    }
}
