/*
 * Command-line entry point that runs one part of the program per verb. collect runs a collector
 * pass and prints what it stored. cache feeds a text file of events to the dashboard cache and
 * prints the cache tables. folder and report open the configuration dialogs and print the result.
 * The database commands share one pattern: note a table's last row id before acting, then select
 * and print only the rows added after it. Folder and Report call Login first so the user's rights
 * are registered with the framework. Exit codes: 0 on success, 1 when the first dialog is
 * cancelled, 2 for bad usage or an unknown event kind.
 */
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
        /// <summary>
        /// Written to standard error with exit code 2 whenever Main matches no command, including a
        /// wrong argument count for collect or cache.
        /// </summary>
        private const string USAGE = "Usage: Program.exe collect <orders.xml>\n"
            + "       Program.exe cache <events.txt>\n"
            + "       Program.exe folder [rights] [sibling,sibling...]\n"
            + "       Program.exe report [rights] [sibling,sibling...] [--filter <name> <field op value;...> <column[=display][,-hidden column]...>]";

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length >= 1 && args[0] == "report")
            {
                // args[2] is a sibling list unless it is "--filter", so the filter options start
                // at index 3 after a sibling list and at 2 otherwise. For example, report 3 a,b
                // --filter F "x = 1" c gives filterAt 3.
                int filterAt = args.Length > 2 && args[2] != "--filter" ? 3 : 2;
                // Rights default to 3 and must parse as an integer, or Int32.Parse throws.
                // Siblings stay null when not given. The filter part is used only when exactly
                // three values follow --filter: in the example above, length 7 equals 3 + 4, so
                // the options are F, "x = 1" and c. With any other count, the dialog opens without
                // a filter.
                return Report(args.Length > 1 ? Int32.Parse(args[1]) : 3, filterAt == 3 ? args[2].Split(',').ToList() : null,
                    args.Length == filterAt + 4 && args[filterAt] == "--filter" ? args.Skip(filterAt + 1).ToArray() : null);
            }
            if (args.Length >= 1 && args[0] == "folder")
            {
                // Unlike report, folder passes an empty list rather than null when no sibling
                // names are given.
                return Folder(args.Length > 1 ? Int32.Parse(args[1]) : 3, args.Length > 2 ? args[2].Split(',').ToList() : new List<string>());
            }
            // collect and cache take exactly one file argument; any other count falls through to
            // the usage text.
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
            // Marks where this run's events begin, so Select(lastRowId) afterwards returns only
            // the rows the pass added.
            long lastRowId = events.LastRowId();

            OraCollector.OracleCollector collector = new OraCollector.OracleCollector(ordersFile);
            // Ctrl+C does not end the process. The handler cancels termination and sets the
            // collector's stopListening flag, so the code after Run still prints the results once
            // Run returns.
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
                // Fields are split on '|' without trimming. f[1] must be an integer and f[2] a
                // date in invariant-culture form, or Parse throws and the command ends with an
                // exception. tags are the fields from index 5 on.
                string[] f = line.Split('|');
                int id = Int32.Parse(f[1]);
                DateTime time = DateTime.Parse(f[2], CultureInfo.InvariantCulture);
                List<string> tags = f.Skip(5).ToList();
                switch (f[0])
                {
                    // A critical line needs at least seven fields. f[5] is the table source, and
                    // f[6] is parsed as the security level.
                    case "critical": cache.AddImportantEvent(id, time, f[3], f[4], f[5], Int32.Parse(f[6])); break;
                    case "logon": cache.AddLogonEvent(id, time, f[3], Boolean.Parse(f[4]), tags); break;
                    case "network": cache.AddNetworkEvent(id, time, f[3], f[4], tags); break;
                    // Service lines have no fifth fixed field, so their tags start at index 4,
                    // right after the computer.
                    case "service": cache.AddServiceEvent(id, time, f[3], f.Skip(4).ToList()); break;
                    // Stops at the first unknown kind with exit code 2. Events from earlier lines
                    // have already been handed to the cache and are not printed.
                    default: Console.Error.WriteLine("Unknown event kind: " + f[0]); return 2;
                }
            }
            Console.WriteLine("Waiting for the cache threads to save (up to 30 s)...");
            // Sleeps 32 s, a little more than the 30 s in the message, so a save pass can finish
            // before the tables are read.
            Thread.Sleep(32000);
            foreach (string table in new[] { "cache_critical_events", "cache_logons", "cache_netfiltering", "cache_services", "cache_nsm" })
            {
                Console.WriteLine(table + ":");
                // Each cache table lives in its own .sdf file, named after the table, in the
                // dashboard data folder.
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
                // One line per row, as name=value pairs joined by "; ". The rowid column and
                // DBNull values are left out. DateTime values use a fixed yyyy-MM-dd HH:mm:ss
                // form, so the output does not depend on the culture.
                Console.WriteLine("  " + String.Join("; ", rows.Columns.Cast<DataColumn>()
                    .Where(c => c.ColumnName != "rowid" && !(row[c] is DBNull))
                    .Select(c => c.ColumnName + "=" + (row[c] is DateTime ? ((DateTime)row[c]).ToString("yyyy-MM-dd HH:mm:ss") : row[c]))));
            }
        }
    
        /// <summary>
        /// Puts the login user's rights in the program's framework.
        /// </summary>
        public static CommonUtils.UserRightsPolicy Login(int rights)
        {
            CommonUtils.UserRightsPolicy policy = new CommonUtils.UserRightsPolicy();
            // Both the reporting rights and the custom event log rights are set from the same
            // integer, cast to Rights.
            policy.SetRightPolicy("Reporting.ReportOperations", (selmcrmi.Authentication.Rights)rights);
            policy.SetRightPolicy("Options.CustomEventLogs", (selmcrmi.Authentication.Rights)rights);
            GfiAppFramework.Framework framework = new GfiAppFramework.Framework();
            // The policy is stored as the shared object loginUserRightsPolicy, and the framework
            // is registered as the IFramework service. Folder and Report do this before building
            // any dialog.
            framework.SetSharedObject("loginUserRightsPolicy", policy);
            GfiAppFramework.ServicesManager.Instance.AddService(typeof(GfiAppFramework.IFramework), framework);
            return policy;
        }

        /// <summary>
        /// The folder dialogs: creates a folder under a parent folder, then opens its properties
        /// with the sibling names; prints the folder and the audit records after each OK.
        /// </summary>
        private static int Folder(int rights, List<string> siblings)
        {
            CommonUtils.UserRightsPolicy policy = Login(rights);
            System.Windows.Forms.Application.EnableVisualStyles();
            // The parent exists only in memory. Its daily schedule at 06:00 differs from the
            // ScheduleInfo defaults (rptNone at 08:00), so an inherited schedule can be told
            // apart.
            selmcrmi.Reporting.ReportHeader parent = new selmcrmi.Reporting.ReportHeader(selmcrmi.FilteringConfig.ReportHeaderItemType.ihtFolder) { Name = "Reports" };
            parent.ScheduleInfo = new selmcrmi.Reporting.ScheduleInfo { RPatternType = selmcrmi.Reporting.RecurrancePatternType.rptDaily, StartTime = DateTime.Today.AddHours(6) };
            long auditRow = DLibConnector.DLibAPI.MainDBaseGetTable("audit").LastRowId();

            Reporter.Dialogs.FolderConfigurator create = new Reporter.Dialogs.FolderConfigurator(parent, policy);
            // Cancelling the creation dialog returns 1, and the properties dialog never opens.
            if (create.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return 1;
            }
            selmcrmi.Reporting.ReportHeader folder = create.CurrentFolder;
            folder.ParentItemID = 1;
            // The caller fills in the schedule in force: the parent's when IsInherited is set,
            // otherwise the folder's own.
            folder.RealScheduleInfo = folder.ScheduleInfo.IsInherited ? parent.ScheduleInfo : folder.ScheduleInfo;
            PrintFolder(folder);
            // auditRow moves to the last printed row, so the second print shows only the records
            // written by the properties dialog.
            auditRow = PrintAudit(auditRow);

            // PrintFolder below prints the same folder reference, so it shows only the changes
            // this dialog makes to that object.
            Reporter.Dialogs.FolderConfigurator properties = new Reporter.Dialogs.FolderConfigurator(siblings, folder, parent);
            if (properties.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                PrintFolder(folder);
                PrintAudit(auditRow);
            }
            return 0;
        }

        private static void PrintFolder(selmcrmi.Reporting.ReportHeader folder)
        {
            selmcrmi.Reporting.ScheduleInfo schedule = folder.ScheduleInfo;
            Console.WriteLine("Folder: {0}", folder.Name);
            Console.WriteLine("  description: {0}", folder.Description);
            // Prints the folder's own ScheduleInfo, not RealScheduleInfo. Week days appear only
            // when some are listed, and the day of month only for rptMonthly; for example,
            // "rptDaily (inherited) at 06:00".
            Console.WriteLine("  schedule: {0}{1} at {2:HH:mm}{3}{4}", schedule.RPatternType, schedule.IsInherited ? " (inherited)" : "", schedule.StartTime,
                schedule.WeekDays.Count > 0 ? " on " + String.Join(",", schedule.WeekDays) : "",
                schedule.RPatternType == selmcrmi.Reporting.RecurrancePatternType.rptMonthly ? " on day " + schedule.DayOfMonth : "");
            Console.WriteLine("  e-mail: {0}, users [{1}], groups [{2}]", schedule.SendByEmail, String.Join(",", schedule.EmailUsers), String.Join(",", schedule.EmailGroups));
        }

        /// <summary>
        /// Prints the audit records written after the given row; returns the last row id.
        /// </summary>
        private static long PrintAudit(long afterRowId)
        {
            DataTable rows = DLibConnector.DLibAPI.MainDBaseGetTable("audit").Select(afterRowId);
            Console.WriteLine("Audit:");
            PrintRows(rows);
            // With no new rows, the given id comes back unchanged, so the next call starts from
            // the same point. Otherwise it returns the rowid of the selection's last row.
            return rows.Rows.Count == 0 ? afterRowId : Convert.ToInt64(rows.Rows[rows.Rows.Count - 1]["rowid"]);
        }
    
        /// <summary>
        /// The report dialogs: creates a report under the folder "Reports" (built first from the
        /// filter and view given, if any; with the sibling report names, if any), then opens its
        /// properties; prints the report and the audit records after each OK.
        /// </summary>
        private static int Report(int rights, List<string> siblings, string[] filterArgs)
        {
            Login(rights);
            System.Windows.Forms.Application.EnableVisualStyles();
            selmcrmi.Reporting.ReportHeader parent = new selmcrmi.Reporting.ReportHeader(selmcrmi.FilteringConfig.ReportHeaderItemType.ihtFolder) { Name = "Reports" };
            long auditRow = DLibConnector.DLibAPI.MainDBaseGetTable("audit").LastRowId();

            // A null sibling list selects the constructor that takes no sibling names.
            Reporter.Dialogs.ReportConfigurator create = siblings == null
                ? new Reporter.Dialogs.ReportConfigurator(parent) : new Reporter.Dialogs.ReportConfigurator(siblings, parent);
            if (filterArgs != null)
            {
                // InitReport runs before ShowDialog, so the dialog opens on a report already built
                // from the filter and view arguments.
                create.InitReport(Filter(filterArgs[0], filterArgs[1]), View(filterArgs[2]));
            }
            if (create.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return 1;
            }
            selmcrmi.Reporting.ReportHeader report = create.CurrentReport;
            report.ParentItemID = 1;
            // Unlike folders, a new report always takes its own ScheduleInfo as the schedule in
            // force, whether or not IsInherited is set.
            report.RealScheduleInfo = report.ScheduleInfo;
            PrintReport(report);
            auditRow = PrintAudit(auditRow);

            // This properties dialog gets no sibling names, even when some were given for
            // creation.
            Reporter.Dialogs.ReportConfigurator properties = new Reporter.Dialogs.ReportConfigurator(report, parent);
            if (properties.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                PrintReport(report);
                PrintAudit(auditRow);
            }
            return 0;
        }

        /// <summary>
        /// A filter from lines "field op value" split by ';' (op: =, &lt;&gt;, &lt;, &gt;, contains).
        /// </summary>
        public static selmcrmi.FilteringConfig.Filtering.Filter Filter(string name, string lines)
        {
            selmcrmi.FilteringConfig.Filtering.Filter filter = new selmcrmi.FilteringConfig.Filtering.Filter { Name = name };
            // Empty pieces between ';' are dropped, so "a = 1;;b = 2" gives two lines.
            foreach (string line in lines.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // The lazy field group stops at the first place an operator fits, and the
                // alternatives are tried in order, so "size <> 5" gives <> rather than <. contains
                // needs word boundaries: "name contains x" splits, but "namecontainsx" does not. A
                // line with no operator fails to match, and its three fields are then empty
                // strings.
                System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(line, @"^\s*(.*?)\s*(<>|=|<|>|\bcontains\b)\s*(.*?)\s*$");
                filter.Lines.Add(new selmcrmi.FilteringConfig.Filtering.FilterLine { Field = m.Groups[1].Value, Operator = m.Groups[2].Value, Value = m.Groups[3].Value });
            }
            return filter;
        }

        /// <summary>
        /// A view's columns from "name[=display]" split by ','; a leading '-' hides the column.
        /// </summary>
        public static selmcrmi.FilteringConfig.ColumnsMap View(string columns)
        {
            selmcrmi.FilteringConfig.ColumnsMap map = new selmcrmi.FilteringConfig.ColumnsMap();
            foreach (string column in columns.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // TrimStart removes every leading '-', and the name is split at '='. "-user=User
                // name" gives Name user, DisplayName "User name", Visible false. "host" uses host
                // for both and stays visible. "a=b=c" shows b.
                string[] parts = column.TrimStart('-').Split('=');
                map.Columns.Add(new selmcrmi.FilteringConfig.ColumnsMap.Column { Name = parts[0], DisplayName = parts.Length > 1 ? parts[1] : parts[0], Visible = !column.StartsWith("-") });
            }
            return map;
        }

        private static void PrintReport(selmcrmi.Reporting.ReportHeader report)
        {
            Console.WriteLine("Report: {0}", report.Name);
            Console.WriteLine("  description: {0}", report.Description);
            // Restrictions print through FilterLine.ToString, for example "type = 1; host contains
            // x".
            Console.WriteLine("  conditions: {0}", String.Join("; ", report.Restrictions));
            Console.WriteLine("  sort: {0} {1}", report.SortColumn, report.IsSortAscending ? "ascending" : "descending");
            foreach (selmcrmi.Reporting.ReportColumn column in report.Columns)
            {
                Console.WriteLine("  column: {0} = {1}{2}{3}", column.Name, column.GetDefinitions(), column.IsVisible ? "" : " (hidden)", column.IsGroup ? " (group)" : "");
            }
            Console.WriteLine("  template: {0}", report.TemplatePath ?? "(default)");
            Console.WriteLine("  target: {0}", report.TargetPath ?? "(default)");
            selmcrmi.Reporting.ReportChart chart = report.ChartInfo;
            Console.WriteLine("  chart: {0}", chart == null ? "none" : String.Format("{0} {1}, axis {2}, function {3}, table {4}{5}",
                chart.Position, chart.GraphicType, chart.XAxis.Name, chart.PitFunction, chart.TableLayout, chart.IsTop10 ? ", top 10" : ""));
            selmcrmi.Reporting.ScheduleInfo schedule = report.ScheduleInfo;
            Console.WriteLine("  schedule: {0}{1} at {2:HH:mm}, e-mail {3}, users [{4}], groups [{5}]", schedule.RPatternType, schedule.IsInherited ? " (inherited)" : "",
                schedule.StartTime, schedule.SendByEmail, String.Join(",", schedule.EmailUsers), String.Join(",", schedule.EmailGroups));
            selmcrmi.Reporting.ReportGenerate range = report.GenerateInfo;
            // LastDays is shown only for drptLastDays, and the two dates only for drptCustom.
            // Other patterns print the pattern name alone.
            Console.WriteLine("  date range: {0}{1}", range.PatternType, range.PatternType == selmcrmi.Reporting.DateRangePatternType.drptLastDays ? " " + range.LastDays
                : range.PatternType == selmcrmi.Reporting.DateRangePatternType.drptCustom ? String.Format(" {0:yyyy-MM-dd} - {1:yyyy-MM-dd}", range.DateFrom, range.DateTo) : "");
            Console.WriteLine("  split: {0} ({1} per split, {2} per page), limit: {3} ({4})", report.IsSplitted, report.MaxRecordsPerSplit, report.MaxRecordsPerPage, report.IsLimited, report.MaxRecordsPerReport);
        }
    }
}
