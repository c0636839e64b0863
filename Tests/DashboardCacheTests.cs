/*
 * xUnit tests of the dashboard cache manager against cache database files under the test data
 * folder. DashboardCacheFixture deletes the cache files, gives one manager events of every kind
 * and polls through TestData.WaitFor until the saved row counts match; the DashboardCacheTests
 * facts then only read the saved columns. DashboardCacheMaintenanceTests each start a fresh
 * manager on prepared files. They check that old rows are purged, that unreadable or absent
 * databases are replaced by blank copies, that nothing is stored under anonymization, and that
 * group lookups refresh. Both classes share the file helpers through the static using of
 * DashboardCacheTests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using EvtMgrs;
using Xunit;
using static Tests.DashboardCacheTests;

namespace Tests
{
    /// <summary>
    /// One cache manager, as the start creates it, given events of every kind; the tests read
    /// what its threads saved.
    /// </summary>
    public class DashboardCacheFixture
    {
        /// <summary>
        /// One fixed time of day today. The facts check that it is stored split into a date column
        /// and a time column.
        /// </summary>
        public static readonly DateTime Time = DateTime.Today.AddHours(17).AddMinutes(42).AddSeconds(9);

        public DashboardCacheFixture()
        {
            DashboardCacheTests.RemoveCaches();
            GraphicsCacheMgr cache = new GraphicsCacheMgr();
            // Four critical events: the same host twice, the same host as a full domain name, and
            // a computer named by its address. All four are expected to be stored.
            cache.AddImportantEvent(4625, Time, "DC01", "Failed logons", "Security", 3);
            cache.AddImportantEvent(4625, Time, "DC01", "Failed logons", "Security", 3);
            cache.AddImportantEvent(4625, Time, "dc01.corp.local", "Failed logons", "Security", 3);
            cache.AddImportantEvent(4740, Time, "192.168.1.20", "Locked", "Security", 2);
            // Five logons, but the fixture waits for only four rows, and the facts show 538
            // missing. The three-digit IDs carry user and domain in the first two tags; the
            // four-digit IDs carry them in tags 5 and 6.
            cache.AddLogonEvent(528, Time, "DC01", true, new List<string> { "alice", "CORP" });
            cache.AddLogonEvent(529, Time, "DC01", false, new List<string> { "bob", "" });
            cache.AddLogonEvent(538, Time, "DC01", true, new List<string> { "carol", "CORP" });
            cache.AddLogonEvent(4624, Time, "DC01", true, new List<string> { "", "", "", "", "", "dave", "CORP" });
            cache.AddLogonEvent(4625, Time, "DC01", false, new List<string> { "", "", "", "", "", "erin", "CORP" });
            // Two 5156 events and one 5157; only the two 5156 rows are expected. The second has a
            // port that does not parse.
            cache.AddNetworkEvent(5156, Time, "DC01", "alice", new List<string> { "4", "app.exe", "Inbound", "10.0.0.5", "1234", "10.0.0.1", "443", "6" });
            cache.AddNetworkEvent(5156, Time, "DC01", "alice", new List<string> { "4", "app.exe", "Outbound", "10.0.0.1", "1", "10.0.0.9", "x", "17" });
            cache.AddNetworkEvent(5157, Time, "DC01", "alice", new List<string> { "4", "app.exe", "Inbound", "10.0.0.5", "1", "10.0.0.1", "80", "6" });
            // Six service events go in and five rows are expected. The stored names show that 7040
            // is dropped.
            foreach (int id in new[] { 7000, 7022, 7023, 7040 })
            {
                cache.AddServiceEvent(id, Time, "DC01", new List<string> { "Svc" + id });
            }
            cache.AddServiceEvent(7036, Time, "DC01", new List<string> { "Spooler", "running" });
            cache.AddServiceEvent(7036, Time, "DC01", new List<string> { "Spooler", "stopped" });
            // The failure message lists the actual row count per table, so a timeout shows which
            // table fell short. cache_nsm is neither fed nor waited for.
            Assert.True(TestData.WaitFor(() => DashboardCacheTests.Rows("cache_services").Rows.Count == 5
                && DashboardCacheTests.Rows("cache_critical_events").Rows.Count == 4 && DashboardCacheTests.Rows("cache_logons").Rows.Count == 4
                && DashboardCacheTests.Rows("cache_netfiltering").Rows.Count == 2, 45), String.Join(",", new[] { "cache_critical_events", "cache_logons", "cache_netfiltering", "cache_services" }.Select(t => DashboardCacheTests.Rows(t).Rows.Count)));
        }
    }

    public class DashboardCacheTests : IClassFixture<DashboardCacheFixture>
    {
        /// <summary>
        /// Includes cache_nsm, which RemoveCaches and the maintenance tests cover even though the
        /// fixture adds nothing to it.
        /// </summary>
        public static readonly string[] Tables = { "cache_critical_events", "cache_logons", "cache_netfiltering", "cache_services", "cache_nsm" };

        public static string CacheFile(string table, string suffix = "")
        {
            return TestData.Folder("Data", "Operational", "Dashboard", table + suffix + ".sdf");
        }

        public static void RemoveCaches()
        {
            foreach (string table in Tables)
            {
                // File.Delete does nothing for a missing file, so this also works on a clean
                // folder.
                File.Delete(CacheFile(table));
            }
        }

        public static DataTable Rows(string table)
        {
            // A missing file reads as an empty table with no columns. A polling count check
            // therefore keeps waiting instead of throwing before the manager has created the file.
            return File.Exists(CacheFile(table)) ? TestData.Query(CacheFile(table), "SELECT * FROM " + table) : new DataTable();
        }

        private static object[] Column(string table, string column)
        {
            return Rows(table).Rows.Cast<DataRow>().Select(r => r[column]).ToArray();
        }

        [Fact]
        public void CriticalEventsAreCachedWithHostAndGroup()
        {
            DataTable rows = Rows("cache_critical_events");
            // The expected names show repeats kept as given, a full domain name cut to its first
            // label in lower case, and an address kept whole.
            Assert.Equal(new object[] { "DC01", "DC01", "dc01", "192.168.1.20" }, Column("cache_critical_events", "COMPUTER_NAME"));
            // The first lookup, which refreshes the cached groups, finds the group as well.
            Assert.Equal(new object[] { "Servers", "Servers" }, Column("cache_critical_events", "COMPUTER_GROUP").Take(2));
            // EVENT_DATE holds the day at noon, and EVENT_TIME holds the time of day (17:42:09) on
            // a fixed date.
            Assert.Equal(DashboardCacheFixture.Time.Date.AddHours(12), rows.Rows[0]["EVENT_DATE"]);
            Assert.Equal(new DateTime(1980, 1, 1, 17, 42, 9), rows.Rows[0]["EVENT_TIME"]);
            // Integer columns come back as long, hence 3L.
            Assert.Equal(3L, rows.Rows[0]["PC_ALERT_LEVEL"]);
            Assert.Equal("Failed logons", rows.Rows[0]["RULE_NAME"]);
        }

        [Fact]
        public void LogonsAreCachedAsSuccessOrFailureWithTheDomainUser()
        {
            // 538 is absent. CATEGORY and IN_WORK_HOURS follow the flag passed in. User names get
            // the domain and a backslash, but an empty domain leaves the bare name.
            Assert.Equal(new object[] { 528L, 529L, 4624L, 4625L }, Column("cache_logons", "EVENTID"));
            Assert.Equal(new object[] { 1L, 0L, 1L, 0L }, Column("cache_logons", "CATEGORY"));
            Assert.Equal(new object[] { @"CORP\alice", "bob", @"CORP\dave", @"CORP\erin" }, Column("cache_logons", "USERNAME"));
            Assert.Equal(new object[] { 1L, 0L, 1L, 0L }, Column("cache_logons", "IN_WORK_HOURS"));
        }

        [Fact]
        public void OnlyNetworkEvent5156IsCachedWithDirectionPortAndProtocol()
        {
            // Inbound is stored as 0 and Outbound as 1. PORT is the tag after the destination
            // address, and the unparsable "x" becomes 0. PROTOCOL comes from the last tag.
            Assert.Equal(new object[] { 0L, 1L }, Column("cache_netfiltering", "DIRECTION"));
            Assert.Equal(new object[] { 443L, 0L }, Column("cache_netfiltering", "PORT"));
            Assert.Equal(new object[] { 6L, 17L }, Column("cache_netfiltering", "PROTOCOL"));
            Assert.Equal(new object[] { "10.0.0.5", "10.0.0.1" }, Column("cache_netfiltering", "SOURCEADDR"));
            Assert.Equal(new object[] { "app.exe", "app.exe" }, Column("cache_netfiltering", "APPNAME"));
        }

        [Fact]
        public void ServiceEventsAreCachedWithTheirFlags()
        {
            Assert.Equal(new object[] { "Svc7000", "Svc7022", "Svc7023", "Spooler", "Spooler" }, Column("cache_services", "SERVICENAME"));
            // The two Spooler rows differ only in FLAGS, which follow the state tag.
            Assert.Equal(new object[] { 2L, 5L, 4L, 1L, 3L }, Column("cache_services", "FLAGS"));
        }
    }

    /// <summary>
    /// Purge, recovery and anonymization, each with a manager of its own.
    /// </summary>
    public class DashboardCacheMaintenanceTests
    {
        [Fact]
        public void RowsOlderThanSevenDaysArePurgedOnTheFirstPass()
        {
            foreach (string table in Tables)
            {
                // Each table starts from its blank copy with two rows, dated eight days and one
                // day back at noon. Only the one-day-old row must survive.
                File.Copy(CacheFile(table, "_blank"), CacheFile(table), true);
                foreach (int days in new[] { 8, 1 })
                {
                    TestData.Execute(CacheFile(table), "INSERT INTO " + table + " (EVENT_DATE) VALUES (@d)", "@d", DateTime.Today.AddDays(-days).AddHours(12));
                }
            }

            // Constructing the manager alone starts the purge; the instance is not kept.
            new GraphicsCacheMgr();

            foreach (string table in Tables)
            {
                Assert.True(TestData.WaitFor(() => Rows(table).Rows.Count == 1, 10), table);
                Assert.Equal(DateTime.Today.AddDays(-1).AddHours(12), Rows(table).Rows[0]["EVENT_DATE"]);
            }
        }

        [Fact]
        public void ADatabaseThatWontOpenIsReplacedByItsBlankCopy()
        {
            // One database is absent, and another is a text file. The absent one must come back
            // byte-equal to its blank copy. The broken one must open empty, with the blank table's
            // seven columns.
            File.Delete(CacheFile("cache_services"));
            File.WriteAllText(CacheFile("cache_logons"), "not a database");

            new GraphicsCacheMgr();

            Assert.Equal(File.ReadAllBytes(CacheFile("cache_services", "_blank")), File.ReadAllBytes(CacheFile("cache_services")));
            Assert.Equal(0, Rows("cache_logons").Rows.Count);
            Assert.Equal(7, Rows("cache_logons").Columns.Count);
        }

        [Fact]
        public void AnonymizedDataIsNotCached()
        {
            // Starts from no cache files. Since a missing file reads as empty, the final check
            // passes whether the manager creates empty files or none at all.
            DashboardCacheTests.RemoveCaches();
            // The program reads its settings once per domain: this test's own domain reads a copy
            // of them with AnonymizeData set.
            string config = TestData.Folder("anonymize.config");
            // The replace changes the copy only if the config holds exactly that false entry. If
            // it does not, the copy keeps its value and the assertion inside the new domain fails.
            File.WriteAllText(config, File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile)
                .Replace("key=\"AnonymizeData\" value=\"false\"", "key=\"AnonymizeData\" value=\"true\""));
            AppDomain domain = AppDomain.CreateDomain("anonymized", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            // DoCallBack runs the static method inside the new domain. The files it leaves outlive
            // the unload and are checked from this domain.
            domain.DoCallBack(AddEventsOfEveryKind);
            AppDomain.Unload(domain);

            Assert.All(Tables, table => Assert.Equal(0, Rows(table).Rows.Count));
        }

        /// <summary>
        /// Exposes the protected group lookup. Expire resets the static lastCRMICheck to MinValue,
        /// so the next lookup runs as if its refresh interval had passed.
        /// </summary>
        private class GroupLookup : GraphicsCacheMgr
        {
            public string Group(string computer)
            {
                return GetComputerGroupForComputer(computer);
            }

            public static void Expire()
            {
                lastCRMICheck = DateTime.MinValue;
            }
        }

        [Fact]
        public void TheGroupsLookedUpAfterAMinuteAreKept()
        {
            string computers = TestData.Folder("Data", "Computers.xml");
            string saved = File.ReadAllText(computers);
            try
            {
                GroupLookup lookup = new GroupLookup();
                Assert.Equal("Servers", lookup.Group("DC01"));
                // Moves DC01 to another group in the computers file. After Expire, both spellings
                // of the name must report the new group.
                File.WriteAllText(computers, saved.Replace("name=\"DC01\" group=\"1\"", "name=\"DC01\" group=\"2\""));
                GroupLookup.Expire();
                Assert.Equal("Workstations", lookup.Group("DC01"));
                Assert.Equal("Workstations", lookup.Group("dc01"));
            }
            finally
            {
                // Restores the computers file even when an assertion fails, so other tests still
                // see the original groups.
                File.WriteAllText(computers, saved);
            }
        }

        private static void AddEventsOfEveryKind()
        {
            // Runs in the other domain, so this confirms the copied config took effect there
            // before any event is added.
            Assert.True(EncryptionSettings.AnonymizeData);
            GraphicsCacheMgr cache = new GraphicsCacheMgr();
            cache.AddImportantEvent(4625, DateTime.Now, "DC01", "Failed logons", "Security", 3);
            cache.AddLogonEvent(528, DateTime.Now, "DC01", true, new List<string> { "alice", "CORP" });
            cache.AddNetworkEvent(5156, DateTime.Now, "DC01", "alice", new List<string> { "4", "app.exe", "Inbound", "1", "2", "3", "443", "6" });
            cache.AddServiceEvent(7036, DateTime.Now, "DC01", new List<string> { "Spooler", "running" });
            // A save pass runs at most 30 seconds after the rows would have been queued.
            System.Threading.Thread.Sleep(32000);
        }
    }
}
