/*
 * Tests the Oracle audit collector against test servers built by TestData. Each test adds audit
 * rows to a server's AUD$ table, builds a collector from an orders file naming that server, and
 * makes one or more Run passes. Checks cover the stored event rows, the position saved per server
 * as XML, the notifications MonitorDataManager collects, deletion of old audit rows, and stopping
 * between batches. The constructor calls TestData.Reset before every test, because xUnit builds a
 * new instance for each one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Monitorop;
using Monitorop.MonitorData;
using OraCollector;
using Xunit;

namespace Tests
{
    public class OraCollectorTests
    {
        // A Monday at 10:00 (a work hour of the default 1111100, 8-18).
        private static readonly DateTime Monday10 = new DateTime(2026, 12, 7, 10, 0, 0);

        public OraCollectorTests()
        {
            TestData.Reset();
        }

        /// <summary>
        /// Writes an orders file with a single order for server dbhost; extra XML attributes, such
        /// as the maintenance settings, are placed inside the order element. A new collector is
        /// built from the file on each call. Each Run therefore starts from whatever position the
        /// previous one saved, as the second-pass test relies on.
        /// </summary>
        private static OracleCollector Collector(string attributes = "")
        {
            string file = TestData.Folder("orders.xml");
            File.WriteAllText(file, "<orders><order server=\"dbhost\" port=\"1521\" service=\"ORCL\" user=\"system\" password=\"pw\" " + attributes + "/></orders>");
            return new OracleCollector(file);
        }

        /// <summary>
        /// Notifications are only read here, never cleared. The ones raised by the action are
        /// therefore those past the count taken before it.
        /// </summary>
        private static List<object> NotificationsDuring(Action action)
        {
            int before = MonitorDataManager.GetNotificationObjects().Count;
            action();
            return MonitorDataManager.GetNotificationObjects().Skip(before).ToList();
        }

        /// <summary>
        /// The position file is named after the server, lives under Data/Operational/OracleData,
        /// and deserializes into OracleServerSetting.
        /// </summary>
        private static OracleServerSetting SavedPosition(string server)
        {
            using (StreamReader reader = new StreamReader(TestData.Folder("Data", "Operational", "OracleData", server + ".xml")))
            {
                return (OracleServerSetting)new System.Xml.Serialization.XmlSerializer(typeof(OracleServerSetting)).Deserialize(reader);
            }
        }

        [Fact]
        public void CollectStoresTheAuditTrailAndSavesThePosition()
        {
            string server = TestData.CreateOracleServer("dbhost", "ORCL");
            // The first row carries an action code, a user and eight bytes, which must come back
            // as transaction id 42; the other rows leave out some of these values.
            TestData.AddAudit(server, 7, 1, Monday10, 100, "SCOTT", BitConverter.GetBytes(42L));
            TestData.AddAudit(server, 7, 2, Monday10.AddMinutes(1), 3);
            TestData.AddAudit(server, 8, 1, Monday10.AddDays(5), 7, "HR");

            List<object> notes = NotificationsDuring(() => Collector().Run());

            DataTable events = TestData.StoredEvents();
            Assert.Equal(3, events.Rows.Count);
            DataRow first = events.Rows[0];
            Assert.Equal("oracle", first["log format"]);
            Assert.Equal("dbhost", first["monitored machine"]);
            Assert.Equal(Monday10.Date, first["date"]);
            // The time column holds the time of day on a fixed base date, kept apart from the date
            // column.
            Assert.Equal(new DateTime(1980, 1, 1, 10, 0, 0), first["time"]);
            Assert.Equal("SCOTT", first["user name"]);
            Assert.Equal(7L, first["session id"]);
            Assert.Equal("100", first["action"]);
            Assert.Equal("LOGON", first["action name"]);
            Assert.Equal(42L, first["transactionid"]);
            // The event timestamp is stored as text and parses back to the original instant.
            Assert.Equal(Monday10, DateTime.Parse((string)first["event timestamp"]));
            // Monday 10:00 is a work hour, the Saturday row is not.
            Assert.Equal(new long[] { 1, 1, 0 }, events.Rows.Cast<DataRow>().Select(r => (long)r["in work hours"]));

            // The saved position is the last row read: session 8, entry 1, with the timestamp five
            // days after the first row.
            OracleServerSetting saved = SavedPosition("dbhost");
            Assert.Equal(8, saved.lastSessionID);
            Assert.Equal(1, saved.lastOperationID);
            Assert.Equal(Monday10.AddDays(5), saved.lastTimeStamp);
            // One MachineStats counts the three rows scanned, and the closing message gives the
            // same count.
            Assert.Contains(notes, n => n is MachineStats && ((MachineStats)n).ScannedMessages == 3);
            Assert.Contains(notes, n => n is Message && ((Message)n).MessageText == "Scan finished on server dbhost. Events processed: 3");
        }

        [Fact]
        public void ASecondPassStoresOnlyTheNewRows()
        {
            string server = TestData.CreateOracleServer("dbhost", "ORCL");
            TestData.AddAudit(server, 7, 1, Monday10);
            TestData.AddAudit(server, 7, 2, Monday10.AddMinutes(1));
            Collector().Run();
            // The second run finds nothing after the saved position, so the count stays at two.
            Collector().Run();
            Assert.Equal(2, TestData.StoredEvents().Rows.Count);

            // A row written in the second of the last one stored comes too.
            TestData.AddAudit(server, 9, 1, Monday10.AddMinutes(1));
            TestData.AddAudit(server, 9, 2, Monday10.AddMinutes(2));
            Collector().Run();

            DataTable events = TestData.StoredEvents();
            // Rows read back as session/entry pairs in that order, and no pair is stored twice.
            Assert.Equal(new[] { "7/1", "7/2", "9/1", "9/2" }, events.Rows.Cast<DataRow>().Select(r => r["session id"] + "/" + r["entry id"]));
        }

        [Fact]
        public void WithoutTheSavedRecordTheSearchEndsAtTheFirstNewerRow()
        {
            string server = TestData.CreateOracleServer("dbhost", "ORCL");
            // The saved position names session 99, which no AUD$ row has, at exactly the second of
            // the middle row.
            File.WriteAllText(TestData.Folder("Data", "Operational", "OracleData", "dbhost.xml"),
                "<OracleServerSetting><lastSessionID>99</lastSessionID><lastOperationID>1</lastOperationID><lastTimeStamp>2026-12-07T10:00:00</lastTimeStamp></OracleServerSetting>");
            TestData.AddAudit(server, 7, 1, Monday10.AddMinutes(-1));
            TestData.AddAudit(server, 7, 2, Monday10);
            TestData.AddAudit(server, 7, 3, Monday10.AddSeconds(1));

            Collector().Run();

            DataTable events = TestData.StoredEvents();
            // With the saved pair not found, rows at or before the saved second are skipped. The
            // row a minute earlier and the row at the saved time are both left, and only entry 3,
            // one second later, is stored.
            Assert.Equal(1, events.Rows.Count);
            Assert.Equal(3L, events.Rows[0]["entry id"]);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MaintenanceDeletesOldRecordsOnTheServer(bool oldServer)
        {
            // Runs once for each kind of server TestData can create, chosen by the flag.
            string server = TestData.CreateOracleServer("dbhost", "ORCL", oldServer);
            TestData.AddAudit(server, 1, 1, DateTime.Now.AddDays(-40));
            TestData.AddAudit(server, 2, 1, DateTime.Now.AddDays(-20));

            // A 30-day limit, with maintenanceCheckMinutes at 0, makes maintenance happen within
            // this single pass.
            List<object> notes = NotificationsDuring(() => Collector("maintenanceDays=\"30\" maintenanceCheckMinutes=\"0\"").Run());

            // Both rows are stored first. Afterwards only the 20-day-old row is left in AUD$,
            // since the 40-day-old row is past the 30-day limit.
            Assert.Equal(2, TestData.StoredEvents().Rows.Count);
            DataTable left = TestData.Query(server, "SELECT SESSIONID FROM AUD$");
            Assert.Equal(new long[] { 2 }, left.Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r[0])));
            Assert.Contains(notes, n => n is Message && ((Message)n).MessageText == "Maintenance complete on server dbhost");
        }

        [Fact]
        public void AServerThatCannotBeReachedIsReportedAndItsSettingsSaved()
        {
            // No server is created, so scanning cannot start. An error message is raised, the
            // position file is still written and nothing is stored.
            List<object> notes = NotificationsDuring(() => Collector().Run());

            Assert.Contains(notes, n => n is Message && ((Message)n).Type == MessageType.Error
                && ((Message)n).MessageText == "Cannot initialize scanning on server dbhost");
            Assert.True(File.Exists(TestData.Folder("Data", "Operational", "OracleData", "dbhost.xml")));
            Assert.Equal(0, TestData.StoredEvents().Rows.Count);
        }

        [Fact]
        public void ACancelledOrderEndsThePassWithoutStoringOrMaintenance()
        {
            string server = TestData.CreateOracleServer("dbhost", "ORCL");
            TestData.AddAudit(server, 1, 1, DateTime.Now.AddDays(-40));
            OracleCollector collector = Collector("maintenanceDays=\"30\" maintenanceCheckMinutes=\"0\"");
            // Marking the only order for deletion before Run makes the pass store nothing and
            // delete nothing. It still reports a finished scan with zero events.
            collector.orders[0].markedForDeletion = true;

            List<object> notes = NotificationsDuring(() => collector.Run());

            Assert.Equal(0, TestData.StoredEvents().Rows.Count);
            Assert.Equal(1, TestData.Query(server, "SELECT * FROM AUD$").Rows.Count);
            Assert.Contains(notes, n => n is Message && ((Message)n).MessageText == "Scan finished on server dbhost. Events processed: 0");
        }

        [Fact]
        public void EventsAreProcessedInBatchesOf2000AndAStopEndsThePass()
        {
            string server = TestData.CreateOracleServer("dbhost", "ORCL");
            // Puts 4500 rows in session 1, with entry ids 1 to 4500 and one shared timestamp.
            TestData.Execute(server, "WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 4500) "
                + "INSERT INTO AUD$ (SESSIONID, ENTRYID, \"NTIMESTAMP#\", \"ACTION#\", RETURNCODE) SELECT 1, i, '2026-12-07 10:00:00', 100, 0 FROM n");

            List<object> notes = NotificationsDuring(() => Collector().Run());

            // There is one MachineStats per batch: 4500 rows arrive as 2000, 2000 and 500, and the
            // saved entry id is the last row's.
            Assert.Equal(new[] { 2000, 2000, 500 }, notes.OfType<MachineStats>().Select(s => s.ScannedMessages));
            Assert.Equal(4500, TestData.StoredEvents().Rows.Count);
            Assert.Equal(4500, SavedPosition("dbhost").lastOperationID);

            // A stop while the next pass runs ends it after the batch being processed.
            TestData.Execute(server, "WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 40000) "
                + "INSERT INTO AUD$ (SESSIONID, ENTRYID, \"NTIMESTAMP#\", \"ACTION#\", RETURNCODE) SELECT 2, i, '2026-12-08 10:00:00', 100, 0 FROM n");
            // The second pass runs on its own thread. The test waits until that pass's first
            // MachineStats appears, so at least one batch has been processed, then sets
            // stopListening and waits for the thread to end.
            OracleCollector collector = Collector();
            int before = MonitorDataManager.GetNotificationObjects().Count;
            Thread pass = new Thread(collector.Run);
            pass.Start();
            Assert.True(TestData.WaitFor(() => MonitorDataManager.GetNotificationObjects().Skip(before).OfType<MachineStats>().Any(), 60));
            collector.stopListening = true;
            pass.Join();

            int stored = TestData.StoredEvents().Rows.Count - 4500;
            // The count stored by the stopped pass must be a whole number of batches. A stop after
            // three batches leaves 6000, and the assertion would refuse 6500 or all 40000.
            Assert.True(stored > 0 && stored < 40000 && stored % 2000 == 0, "stored " + stored);
        }
    }
}
