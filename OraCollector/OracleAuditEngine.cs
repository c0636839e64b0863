/*
 * Copies Oracle audit-trail rows from one server into the event store in batches, and resumes each
 * scan where the previous one stopped. The constructor opens the connection and loads the resume
 * state (last session id, entry id and timestamp) from a per-server XML file. AuditServer fills a
 * DataTable with the rows from the saved second on. During that fill the RowChanged handler drops
 * the rows up to the saved record and hands every batch of 2000 rows to ProcessEvents.
 * ProcessEvents converts the rows into event rows, advances the resume state, runs them through
 * the logic processor, reports statistics and saves the settings file; after a completed scan
 * AuditServer may also purge old rows from SYS.AUD$.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Threading;

namespace OraCollector
{
    /// <summary>
    /// One engine serves one scheduled order and its server, so the table, the resume state and the
    /// running total belong to the instance; only nEventNum is shared by all engines.
    /// </summary>
    public class OracleAuditEngine
    {
        protected const int LOGIC_ID = 6;
        protected const int MAINTENANCE_EXECUTION_INTERVAL_IN_HOURS = 12;
        /// <summary>
        /// The RowChanged handler flushes the table when it holds exactly this many rows, so one
        /// fill never keeps the whole result in memory; AuditServer flushes the smaller remainder
        /// after the fill.
        /// </summary>
        protected const int ORACLE_EVENTS_TO_COLLECT_PER_BATCH = 2000;
        /// <summary>
        /// Written as the importance of every event row this engine produces.
        /// </summary>
        protected const int EVT_UNCLASSIFIED = 0;

        protected const string SQL_ESM = "SELECT * FROM ORACLE_AUDIT";
        /// <summary>
        /// {0} receives the saved timestamp as yyyy-MM-dd HH:mm:ss, and with &gt;= the rows of that
        /// saved second itself come back again.
        /// </summary>
        protected const string SQL_AUDIT_TEMPLATE = "SELECT * FROM DBA_AUDIT_TRAIL WHERE TIMESTAMP >= TO_DATE('{0}', 'YYYY-MM-DD HH24:MI:SS')";
        /// <summary>
        /// Purge form keyed on TIMESTAMP#; AuditServer uses it only when the NTIMESTAMP# form below
        /// throws. {0} is the cutoff date.
        /// </summary>
        protected const string SQL_MAINTENANCE_TEMPLATE = "DELETE FROM SYS.AUD$ WHERE TIMESTAMP# < TO_DATE('{0}', 'YYYY-MM-DD HH24:MI:SS')";
        protected const string SQL_MAINTENANCE_TEMPLATE_NTIMESTAMP = "DELETE FROM SYS.AUD$ WHERE NTIMESTAMP# < TO_DATE('{0}', 'YYYY-MM-DD HH24:MI:SS')";

        // -------------------------------------------
        protected OracleConnection connection;
        /// <summary>
        /// Set only after the connection is open and the table handler is attached; nothing here
        /// sets it back to false.
        /// </summary>
        protected bool isInitialized = false;

        /// <summary>
        /// Filled by the adapter in AuditServer; its RowChanged event drives both the resume search
        /// and the batch flushing while the fill is running.
        /// </summary>
        protected DataTable oracleAuditTable = null;
        protected DLibCommon.Interfaces.IDTable esmConnection = null;
        /// <summary>
        /// Replaced on each ProcessEvents call by a fresh set of rows, one for each row of the
        /// current batch.
        /// </summary>
        protected List<DLibCommon.Row.DRow> esmRecordSet = null;
        /// <summary>
        /// Static and incremented with Interlocked, so it counts the processed rows of every engine
        /// instance together.
        /// </summary>
        protected static int nEventNum = 0;

        protected ScheduledOrder scheduledOrder = null;
        /// <summary>
        /// Resume state loaded by GetServerSettings; it is a default object when the file is
        /// missing or cannot be read.
        /// </summary>
        protected OracleServerSetting serverSettings = null;
        /// <summary>
        /// Running total across all batches of this engine, shown in the scan-finished
        /// notification.
        /// </summary>
        protected int totalNumberOfEventsCollected = 0;
        protected string settingsPath = "";

        /// <summary>
        /// False until the resume point is reached; nothing in this class resets it, so the search
        /// runs only once per engine instance.
        /// </summary>
        protected bool foundTheLastAuditedRecord = false;
        protected OracleCollector collector = null;

        /// <summary>
        /// With a null order the constructor logs and returns, leaving no connection, table or
        /// settings, and isInitialized stays false.
        /// </summary>
        public OracleAuditEngine(ScheduledOrder _order, OracleCollector _collector)
        {
            scheduledOrder = _order;
            collector = _collector;
            if ((scheduledOrder == null) || (scheduledOrder.order == null))
            {
                LANDETROLog.LogError("NULL parameter used in initializing the oracle engine");
                return;
            }

            try
            {
                esmConnection = DLibConnector.DLibAPI.MainDBaseGetTable("events");
                esmRecordSet = new List<DLibCommon.Row.DRow>();

                selmcrmi.GlobalConfig gCfg = new selmcrmi.GlobalConfig();
                // The settings file is named after the server, so every server keeps its own
                // resume file under DataFolder\Operational\OracleData.
                settingsPath = gCfg.DataFolder + @"\Operational\OracleData\" + scheduledOrder.order.oracleServer + ".xml";
                // GetServerSettings reads settingsPath, so the path has to be set before this
                // call.
                serverSettings = GetServerSettings();

                string connectionString = "";
                // With a user name, the user and password go into the connection string; with
                // none, User Id=/ asks Oracle for OS-authenticated login.
                if (!String.IsNullOrEmpty(scheduledOrder.order.userName))
                {
                    // useSID selects SID= or SERVICE_NAME= in CONNECT_DATA, and the same field
                    // sidOrServiceName fills either one.
                    if (!scheduledOrder.order.useSID)
                    {
                        connectionString = String.Format("Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT={1})))(CONNECT_DATA=(SERVER=DEDICATED)(SERVICE_NAME={2})));User Id={3};Password={4}",
                        scheduledOrder.order.oracleServer, scheduledOrder.order.port, scheduledOrder.order.sidOrServiceName, scheduledOrder.order.userName, scheduledOrder.order.password);
                    }
                    else
                    {
                        connectionString = String.Format("Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT={1})))(CONNECT_DATA=(SERVER=DEDICATED)(SID={2})));User Id={3};Password={4}",
                       scheduledOrder.order.oracleServer, scheduledOrder.order.port, scheduledOrder.order.sidOrServiceName, scheduledOrder.order.userName, scheduledOrder.order.password);
                    }

                    LANDETROLog.LogInfo(@"Connecting to {0}", scheduledOrder.order.oracleServer);
                }
                else
                {
                    if (!scheduledOrder.order.useSID)
                    {
                        connectionString = String.Format("Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT={1})))(CONNECT_DATA=(SERVER=DEDICATED)(SERVICE_NAME={2})));User Id=/",
                        scheduledOrder.order.oracleServer, scheduledOrder.order.port, scheduledOrder.order.sidOrServiceName);
                    }
                    else
                    {
                        connectionString = String.Format("Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT={1})))(CONNECT_DATA=(SERVER=DEDICATED)(SID={2})));User Id=/",
                        scheduledOrder.order.oracleServer, scheduledOrder.order.port, scheduledOrder.order.sidOrServiceName);
                    }

                    LANDETROLog.LogInfo(@"Connecting to {0} integrated auth", scheduledOrder.order.oracleServer);
                }

                connection = new OracleConnection(connectionString);
                // Open throws when the server cannot be reached, which jumps to the catch and
                // leaves isInitialized false.
                connection.Open();
                LANDETROLog.LogInfo(@"Connection to server {0} opened", scheduledOrder.order.oracleServer);

                oracleAuditTable = new DataTable();

                // The handler has to be attached before any Fill, because it filters and flushes
                // the rows as they are added.
                oracleAuditTable.RowChanged += new DataRowChangeEventHandler(OracleAuditTable_RowChanged);

                isInitialized = true;
                LANDETROLog.LogInfo(@"Audit engine for server {0} initialized", scheduledOrder.order.oracleServer);
                SendToMonitor(String.Format("Start collecting events from server {0}", scheduledOrder.order.oracleServer),
                    Monitorop.MonitorData.MessageType.Info);
            }
            catch (Exception _e)
            {
                LANDETROLog.LogException(_e);
                SendToMonitor(String.Format("Cannot initialize scanning on server {0}", scheduledOrder.order.oracleServer),
                    Monitorop.MonitorData.MessageType.Error);
                // On failure the connection is dropped and serverSettings is written back to
                // settingsPath; any error in that write is logged inside SaveServerSettings.
                connection = null;

                SaveServerSettings();
            }
        }

        /// <summary>
        /// The finalizer runs UninitEngine so that a connection still open is closed when the
        /// engine is collected; UninitEngine catches its own exceptions.
        /// </summary>
        ~OracleAuditEngine()
        {
            UninitEngine();
        }


        /// <summary>
        /// Returns a default OracleServerSetting when the file does not exist or deserialization
        /// fails; the exception is logged, not thrown, and the reader is closed afterwards.
        /// </summary>
        private OracleServerSetting GetServerSettings()
        {
            OracleServerSetting oracleSetting = new OracleServerSetting();
            StreamReader stream = null;

            try
            {
                if (!File.Exists(settingsPath))
                {
                    LANDETROLog.LogInfo(@"There is no setting saved yet for server {0}", scheduledOrder.order.oracleServer);
                    return oracleSetting;
                }

                stream = new StreamReader(settingsPath);
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(OracleServerSetting));
                System.Xml.XmlReaderSettings readerSettings = new System.Xml.XmlReaderSettings();
                // DTD processing is prohibited and no resolver is set, so the settings reader
                // neither expands DTDs nor fetches external resources.
                readerSettings.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
                readerSettings.XmlResolver = null;
                oracleSetting = (OracleServerSetting)serializer.Deserialize(System.Xml.XmlReader.Create(stream, readerSettings));
                LANDETROLog.LogInfo(@"Successfully read settings for server {0}", scheduledOrder.order.oracleServer);
            }
            catch (Exception _e)
            {
                LANDETROLog.LogException(_e);
            }

            if (stream != null)
            {
                stream.Close();
            }

            return oracleSetting;
        }

        /// <summary>
        /// Overwrites the whole settings file with the current serverSettings; exceptions are
        /// logged and swallowed, so a failed save leaves the old file or a partial one.
        /// </summary>
        private void SaveServerSettings()
        {
            StreamWriter stream = null;
            try
            {
                stream = new StreamWriter(settingsPath);
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(OracleServerSetting));
                serializer.Serialize(stream, serverSettings);
                LANDETROLog.LogInfo(@"Successfully saved settings for server {0} to {1}", scheduledOrder.order.oracleServer, settingsPath);
                stream.Flush();
            }
            catch (Exception _e)
            {
                LANDETROLog.LogException(_e);
            }
            if (stream != null)
            {
                stream.Close();
            }
        }


        /// <summary>
        /// A message id containing IDS_ is looked up in the collector's resource strings; any other
        /// text is used as is and formatted with param.
        /// </summary>
        public void SendToMonitor(string messageID, Monitorop.MonitorData.MessageType importanceLevel, params Object[] param)
        {
            Monitorop.MonitorData.Message msg = new Monitorop.MonitorData.Message();
            msg.JobId = "N/A";
            msg.LogName = collector.sqlServerLogName;
            msg.Machine = scheduledOrder.order != null ? scheduledOrder.order.oracleServer : "N/A";

            String toTranslate;
            if (messageID.Contains("IDS_"))
            {
                toTranslate = collector.resStrings.GetString(messageID);
            }
            else
            {
                toTranslate = messageID;
            }

            try
            {
                // Callers in this class pass text that is already formatted and no params; if
                // Format throws, the notification is dropped with only a warning logged.
                msg.MessageText = String.Format(toTranslate, param);
                LANDETROLog.LogInfo(@"notification message {0} - {1}", msg.MessageText, toTranslate);
            }
            catch (Exception _e)
            {
                LANDETROLog.LogWarning(@"Failed to compose notification message {0}", _e.Message);
                return;
            }

            msg.TimeStamp = DateTime.Now;
            msg.Type = importanceLevel;
            msg.Source = Monitorop.MonitorData.MessageSource.Internal;

            Monitorop.MonitorDataManager.AddNotificationObject(msg);
        }

        /// <summary>
        /// Sends two notifications, a per-server message count and a machine statistic, where
        /// scanned is collected plus rejected: 2000 collected and 0 rejected gives 2000 scanned.
        /// </summary>
        private void UpdateMonitorStatistics(int eventsCollected, int rejectedEventsNo)
        {
            Monitorop.MonitorData.ServerMessageInfo msgInfo = new Monitorop.MonitorData.ServerMessageInfo();
            msgInfo.Machine = scheduledOrder.order != null ? scheduledOrder.order.oracleServer : "N/A";
            msgInfo.ArchivedMessagesCount = eventsCollected;
            msgInfo.MessagesCount = eventsCollected;
            msgInfo.MessagesRejected = rejectedEventsNo;
            msgInfo.Source = Monitorop.MonitorData.MessageSource.Internal;
            msgInfo.TimeStamp = DateTime.Now;

            Monitorop.MonitorDataManager.AddNotificationObject(msgInfo);

            LANDETROLog.LogInfo(@"Statistics to update {0} ; log {1}", eventsCollected, collector.sqlServerLogName);
            Monitorop.MonitorData.MachineStats stat = new Monitorop.MonitorData.MachineStats();
            stat.UnclassifiedMessages = eventsCollected;
            stat.ScannedMessages = eventsCollected + rejectedEventsNo;
            stat.Machine = msgInfo.Machine;
            stat.LogName = collector.sqlServerLogName;
            stat.IsScanning = true;
            stat.LastScanSucceded = true;
            stat.TimeStamp = DateTime.Now;
            stat.LastScanDate = DateTime.Now;

            Monitorop.MonitorDataManager.AddNotificationObject(stat);
            LANDETROLog.LogInfo(@"Stats added {0} , {1}", stat.UnclassifiedMessages, stat.ScannedMessages);
        }

        /// <summary>
        /// Runs for every row the adapter adds during Fill, so filtering and batching happen while
        /// the query result is still streaming in.
        /// </summary>
        void OracleAuditTable_RowChanged(object _sender, DataRowChangeEventArgs _args)
        {
            try
            {
                if (_args.Action != DataRowAction.Add)
                {
                    return;
                }

                // Closing the connection here is how a stop or a cancelled order ends the fill in
                // progress; AuditServer's inner catch then logs the interruption.
                if (collector.stopListening == true)
                {
                    LANDETROLog.LogInfo("Audit must close as the service is stopping. Query will abort");
                    connection.Close();
                    return;
                }

                if (scheduledOrder.markedForDeletion == true)
                {
                    LANDETROLog.LogInfo("Order was canceled (server is disabled now)");
                    connection.Close();
                    return;
                }

                // A lastSessionID of 0 means no resume state was saved, so every row is accepted
                // from the first one on.
                if (this.foundTheLastAuditedRecord == false)
                {
                    if (serverSettings.lastSessionID == 0)
                    {
                        foundTheLastAuditedRecord = true;
                    }
                    else
                    {
                        // A row missing any key column is left in the table without ending the
                        // search, and this return skips the batch-size check for that row.
                        if ((_args.Row["SESSIONID"].GetType() == typeof(DBNull))
                        ||
                        (_args.Row["ENTRYID"].GetType() == typeof(DBNull))
                        ||
                        (_args.Row["TIMESTAMP"].GetType() == typeof(DBNull)))
                        {
                            return;
                        }
                        // OracleClient returns NUMBER columns boxed as decimal, so the value is
                        // unboxed as decimal first and then cast; unboxing directly to Int64 would
                        // throw.
                        Int64 sessionID = (Int64)((decimal)_args.Row["SESSIONID"]);
                        Int64 entryID = (Int64)((decimal)_args.Row["ENTRYID"]);

                        // The exact saved record ends the search, and Clear removes it together
                        // with any rows kept before it, because they were processed in an earlier
                        // run.
                        if (sessionID == serverSettings.lastSessionID && entryID == serverSettings.lastOperationID)
                        {
                            foundTheLastAuditedRecord = true;
                            // do not process the event (it is the one found but not processed yet)
                            // else the guard will filter it and will complain about rejected logs, etc
                            oracleAuditTable.Rows.Clear();

                            LANDETROLog.LogInfo("Found the last audited record; cleared the audit table");
                            return;
                        }

                        // Example: with a saved time of 10:00:05, a row at 10:00:05 that comes
                        // before the saved record is removed, while a row at 10:00:06 ends the
                        // search and is kept.
                        DateTime dateTime = (DateTime)_args.Row["TIMESTAMP"];
                        // The query returns rows from the saved second on, but the saved record
                        // may not come back. Any row newer than the saved time also ends the
                        // search, so a missing record cannot make the whole result be skipped.
                        if (dateTime > serverSettings.lastTimeStamp)
                        {
                            foundTheLastAuditedRecord = true;
                        }
                        else
                        {
                            // A row of the saved second is taken only after the saved record; the
                            // ones before it were handled in an earlier run.
                            oracleAuditTable.Rows.Remove(_args.Row);
                            return;
                        }
                    }
                }

                // process then clear the table
                // this way we can query very large tables
                // without affecting performance
                if (oracleAuditTable.Rows.Count == ORACLE_EVENTS_TO_COLLECT_PER_BATCH)
                {
                    ProcessEvents();
                    oracleAuditTable.Rows.Clear();
                }

            }
            catch (Exception _e)
            {
                LANDETROLog.LogException(_e);
            }
        }

        /// <summary>
        /// Closes the connection only when it is open, then always drops it; a second call does
        /// nothing beyond setting the field to null again.
        /// </summary>
        public void UninitEngine()
        {
            try
            {
                if ((connection != null) && (connection.State == ConnectionState.Open))
                {
                    connection.Close();
                    LANDETROLog.LogInfo(@"Connection to server {0} closed", scheduledOrder.order != null ? scheduledOrder.order.oracleServer : "");
                }
                connection = null;
            }
            catch (Exception _e)
            {
                LANDETROLog.LogException(_e);
            }
        }

        /// <summary>
        /// Converts every row now in oracleAuditTable, advances the resume state, sends the batch
        /// to the logic processor and saves the settings; the caller clears the table afterwards.
        /// </summary>
        private void ProcessEvents()
        {
            object dbrowvalue = null;
            Type t = null;

            int rows = 0;

            try
            {
                if (oracleAuditTable.Rows.Count == 0)
                {
                    LANDETROLog.LogInfo("There are no events to process");
                    return;
                }

                selmcrmi.Performance.PerformanceAdjust.DelayByFactor(25);

                OracleOrder order = null;
                selmcrmi.NormalOpTimeEncoder workEncoder = null;

                // Order and encoder are read together under the same lock that ExecMaintenance
                // takes on scheduledOrder.
                lock (scheduledOrder)
                {
                    order = scheduledOrder.order;
                    workEncoder = scheduledOrder.notEncoder;
                }

                DLibCommon.Row.DRow dbRow = null;
                // One target row is created for each table row, and the rows counter fills them in
                // table order.
                this.esmRecordSet = DLibConnector.DLibAPI.MainDBaseCreateNRows("events", oracleAuditTable.Rows.Count);

                foreach (DataRow dataRow in oracleAuditTable.Rows)
                {
                    selmcrmi.Performance.PerformanceAdjust.Delay();

                    dbRow = this.esmRecordSet[rows++];
                    // Every event gets a fixed format of oracle, an empty log name and event id -1
                    // before its columns are copied.
                    dbRow.SetValue("log format", DLibCommon.ByteConverter.ToByteArray("oracle"));
                    dbRow.SetValue("log name", "");
                    dbRow.SetValue("event id", -1);

                    for (int i = 0; i < oracleAuditTable.Columns.Count; i++)
                    {
                        dbrowvalue = dataRow[i];

                        // Null and DBNull columns are skipped, so those fields are left unset in
                        // the event row.
                        if ((dbrowvalue == null) || (dbrowvalue.GetType() == typeof(DBNull)) )
                        {
                            continue;
                        }
                        t = oracleAuditTable.Columns[i].DataType;
                        // Column names are lowercased, then taken from the name map if listed
                        // there, and otherwise passed through SanitizeFieldName.
                        string originalName = oracleAuditTable.Columns[i].ColumnName.ToLowerInvariant();

                        string SanitizedName = originalName;
                        if (selmcrmi.DataStructure.FieldMappings.NameMapper().ContainsKey(originalName))
                        {
                            SanitizedName = selmcrmi.DataStructure.FieldMappings.NameMap[originalName];
                        }
                        else
                        {
                            SanitizedName = selmcrmi.DataStructure.FieldMappings.SanitizeFieldName(originalName);
                        }

                        // The action column is always stored as text, whatever its reported column
                        // type is.
                        if (originalName == "action")
                        {
                            t = typeof(string);
                        }

                        if (t == typeof(string))
                        {
                            dbRow.SetValue(SanitizedName, DLibCommon.ByteConverter.ToByteArray(dbrowvalue.ToString()));
                        }
                        else if (t == typeof(System.DateTime))
                        {
                            dbRow.SetValue(SanitizedName, DLibCommon.ByteConverter.ToByteArray((DateTime)dbrowvalue));
                        }
                        else if (t == typeof(int))
                        {
                            dbRow.SetValue(SanitizedName, DLibCommon.ByteConverter.ToByteArray((int)dbrowvalue));
                        }
                        else if (t == typeof(decimal))
                        {
                            // NUMBER values are truncated to Int64, so fractions are dropped; a
                            // value out of range throws OverflowException, and the outer catch
                            // then skips the rest of the batch.
                            dbRow.SetValue(SanitizedName, DLibCommon.ByteConverter.ToByteArray((Int64)(decimal)dbrowvalue));
                        }
                        else if (t == typeof(Int64))
                        {
                            dbRow.SetValue(SanitizedName, DLibCommon.ByteConverter.ToByteArray((Int64)dbrowvalue));
                        }
                        else if (t == typeof(double))
                        {
                            dbRow.SetValue(SanitizedName, DLibCommon.ByteConverter.ToByteArray((double)dbrowvalue));
                        }
                        else if (t == typeof(byte[]))
                        {
                            // A byte array is read as an Int64 from its first eight bytes in
                            // machine byte order and stored as that number; an array shorter than
                            // eight bytes throws.
                            Int64 num = BitConverter.ToInt64((byte[])dbrowvalue, 0);
                            dbRow.SetValue(SanitizedName, num);
                        }
                        else
                        {
                            dbRow.SetValue(SanitizedName, DLibCommon.ByteConverter.ToByteArray(dbrowvalue.ToString()));
                        }
                    }

                    // The session and entry ids are overwritten on each row, so after the loop
                    // they hold the last row in query order, which is the record the next scan
                    // searches for.
                    if ( (dataRow["SESSIONID"] != null)
                        &&
                        (dataRow["SESSIONID"].GetType() != typeof(DBNull))
                        )
                    {
                        serverSettings.lastSessionID = (Int64)((decimal)dataRow["SESSIONID"]);
                    }

                    if ((dataRow["ENTRYID"] != null)
                        &&
                        (dataRow["ENTRYID"].GetType() != typeof(DBNull))
                        )
                    {
                        serverSettings.lastOperationID = (Int64)((decimal)dataRow["ENTRYID"]);
                    }

                    if ((dataRow["TIMESTAMP"] != null)
                        &&
                        (dataRow["TIMESTAMP"].GetType() != typeof(DBNull))
                        )
                    {
                        DateTime dateTime = (DateTime)dataRow["TIMESTAMP"];
                        // The saved timestamp only moves forward, so it stays the newest time seen
                        // even if rows arrive out of order.
                        if (serverSettings.lastTimeStamp < dateTime)
                        {
                            serverSettings.lastTimeStamp = dateTime;
                        }
                    }

                    Interlocked.Increment(ref nEventNum);

                    DateTime dt = (DateTime)dataRow["TIMESTAMP"];
                    dbRow.SetValue("date", DLibCommon.ByteConverter.ToByteArray(dt.Date));
                    // Date and time are stored apart: the time of day goes on the fixed day of
                    // 1980-01-01, so only hours, minutes and seconds vary.
                    dbRow.SetValue("time", DLibCommon.ByteConverter.ToByteArray(new DateTime(1980, 1, 1, dt.Hour, dt.Minute, dt.Second)));
                    dbRow.SetValue("monitored machine", DLibCommon.ByteConverter.ToByteArray(order.oracleServer));
                    dbRow.SetValue("importance", DLibCommon.ByteConverter.ToByteArray(EVT_UNCLASSIFIED));
                    // DayOfWeek counts Sunday as 0; adding 6 modulo 7 makes Monday 0 and Sunday 6,
                    // which together with the hour indexes the work-hours encoder.
                    dbRow.SetValue("in work hours", DLibCommon.ByteConverter.ToByteArray(workEncoder[((int)dt.DayOfWeek + 6) % 7, dt.Hour] ? 1 : 0));
                }

                LANDETROLog.LogInfo("Saved {0} rows into esm rowset, rows to process: {1}", oracleAuditTable.Rows.Count, esmRecordSet.Count);

                totalNumberOfEventsCollected += oracleAuditTable.Rows.Count;

                // If the logic processor throws, the catch skips the statistics update and the
                // settings save for this batch.
                Logic.LogicProcessor.ProcessEventsSync(esmRecordSet);
                LANDETROLog.LogInfo("Processing through logic done");
                UpdateMonitorStatistics(oracleAuditTable.Rows.Count, 0);
                // saves the last record found, so it knows where to continue next time
                SaveServerSettings();
            }
            catch (Exception _e)
            {
                LANDETROLog.LogException(_e);
            }
        }

        /// <summary>
        /// Runs one scan: it fills the table with rows from the saved second on, processes the last
        /// partial batch, reports, and then runs maintenance when it is due.
        /// </summary>
        public void AuditServer()
        {
            try
            {
                if (collector.stopListening == true)
                {
                    LANDETROLog.LogInfo("Service closing. Audit aborted");
                    return;
                }

                // The time has second precision and the saved second is read again, so rows
                // written in it after the last scan are not lost. The resume search in the
                // RowChanged handler drops the rows up to the saved record.
                string queryToExecute = string.Format(SQL_AUDIT_TEMPLATE, serverSettings.lastTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"));

                LANDETROLog.LogInfo(@"SQL audit: {0}", queryToExecute);

                try
                {
                    OracleDataAdapter da = new OracleDataAdapter(queryToExecute, connection);
                    // Fill raises RowChanged for every row, so the full batches are already
                    // processed during this call and only the remainder is left for the call after
                    // it.
                    da.Fill(oracleAuditTable);
                    ProcessEvents(); // processes the last batch, which does not reach the batch size
                    oracleAuditTable.Rows.Clear();
                }
                catch (Exception _e)
                {
                    // An interrupted fill still reports the total collected so far, but it returns
                    // before maintenance can run.
                    LANDETROLog.LogWarning(@"Events retrieval was interrupted: {0}, {1}", _e.Message, _e.InnerException != null ? _e.InnerException.Message : "");
                    SendToMonitor(String.Format("Scan finished on server {0}. Events processed: {1}", scheduledOrder.order.oracleServer, totalNumberOfEventsCollected), Monitorop.MonitorData.MessageType.Info);
                    return;
                }
                
                SendToMonitor(String.Format("Scan finished on server {0}. Events processed: {1}", scheduledOrder.order.oracleServer, totalNumberOfEventsCollected), Monitorop.MonitorData.MessageType.Info);
                // Maintenance runs only with a positive interval in days and when enough minutes
                // have passed since the last run; for example, with a check of 720 minutes and a
                // last run 13 hours ago, it runs.
                if (scheduledOrder.maintenanceIntervalInDays > 0)
                {
                    if ((DateTime.Now - scheduledOrder.lastMaintenanceTime).TotalMinutes >= (scheduledOrder.maintenanceCheckInMinutes))
                    {
                        try
                        {
                            LANDETROLog.LogInfo("Using NTIMESTAMP column!");
                            // The NTIMESTAMP# form is tried first and the TIMESTAMP# form only
                            // when that throws; if the second throws too, the outer catch logs it.
                            ExecMaintenance(SQL_MAINTENANCE_TEMPLATE_NTIMESTAMP);
                        }
                        catch (Exception _e)
                        {

                            LANDETROLog.LogWarning("NTIMESTAMP probably does not exist!");
                            LANDETROLog.LogWarning(@"{0}", _e.Message);

                            LANDETROLog.LogInfo("Using TIMESTAMP# column!");
                            ExecMaintenance(SQL_MAINTENANCE_TEMPLATE);
                        }
                    }
                }
            }
            catch (Exception _e)
            {
                LANDETROLog.LogException(_e);
            }
        }

        /// <summary>
        /// lastMaintenanceTime is set before the delete, so a delete that fails still postpones the
        /// next attempt by the full check interval.
        /// </summary>
        private void ExecMaintenance(string _template)
        {
            // prepare query for deleting old data
            lock (scheduledOrder)
            {
                scheduledOrder.lastMaintenanceTime = DateTime.Now;
            }

            // Rows older than now minus the interval are purged; with an interval of 30 days,
            // everything older than 30 days before the current moment is deleted.
            DateTime borderDate = DateTime.Now.AddDays( -(scheduledOrder.maintenanceIntervalInDays) );
            string deleteQuery = string.Format(_template, borderDate.ToString("yyyy-MM-dd HH:mm:ss"));

            LANDETROLog.LogInfo(@"Delete querie to be executed is: {0}", deleteQuery);

            // prepare the exec
            OracleCommand cmd = new OracleCommand(deleteQuery, connection);

            LANDETROLog.LogInfo("Start performing maintenance..");
            SendToMonitor(String.Format("Start performing maintenance on server {0}", scheduledOrder.order.oracleServer), Monitorop.MonitorData.MessageType.Info);

            LANDETROLog.LogInfo(@"Delete events older then {0}", borderDate.ToString("yyyy-MM-dd HH:mm:ss"));
            // This deletes rows on the server permanently, and it can throw; the command is
            // disposed either way.
            using (cmd)
            {
                cmd.ExecuteNonQuery();
            }

            SendToMonitor(String.Format("Maintenance complete on server {0}", scheduledOrder.order.oracleServer), Monitorop.MonitorData.MessageType.Info);
            LANDETROLog.LogInfo("Maintenance complete");
        }
    }
}
