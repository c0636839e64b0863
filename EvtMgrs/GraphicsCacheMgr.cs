/*
 * Buffers security, logon, network-filtering and service events in per-table in-memory cache
 * objects and writes them into local SQL Server Compact database files, deleting rows older than
 * seven days. The constructor opens one connection per database, rebuilding a file from its blank
 * copy when it will not open. It registers a cache object under the table name and starts a
 * background thread for each database it could open. Caller threads use the Add methods to turn
 * one event into one row, with its day and its time of day stored in separate columns. Critical
 * events also get a computer group resolved through ComputersManager. Each maintenance thread
 * saves its cache about every 30 seconds inside a serializable transaction and purges old rows
 * about every six hours. When EncryptionSettings.AnonymizeData is set, the Add methods cache
 * nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Net;
using System.Threading;
using selmcrmi;
using selmcrmi.ComputersSettings;

namespace EvtMgrs
{
    /// <summary>
    /// The Add methods run on whatever threads call them, while up to five maintenance threads
    /// started by the constructor run at the same time. The shared state is cacheObjects,
    /// cacheComputerGroupInfo and the static lastCRMICheck; each purge timestamp is read and
    /// written only by its own thread.
    /// </summary>
    public class GraphicsCacheMgr
    {
        /// <summary>
        /// Seconds between refresh passes over the whole name-to-group table in
        /// GetComputerGroupForComputer. The check uses strict greater-than, so the first lookup
        /// made more than 60 s after the last pass triggers the next one.
        /// </summary>
        protected const int CRMI_CACHE_REFRESH_INTERVAL = 60;
        /// <summary>
        /// Seconds between purges of one table, which is 21600 s or six hours. Each loop tests it
        /// with &gt;= against that table's own last purge time.
        /// </summary>
        protected const int MAINTENANCE_INTERVAL = 21600;
        /// <summary>
        /// Age in days past which a purge deletes rows. The cutoff is the purge time minus 7 days,
        /// compared against EVENT_DATE.
        /// </summary>
        protected const int MAINTENANCE_TIMEFRAME = 7;
        /// <summary>
        /// These five values are written to the FLAGS column of cache_services by AddServiceEvent.
        /// Renumbering one would make new rows disagree with rows already stored under the old
        /// number.
        /// </summary>
        protected const int SERVICE_FAILED_TO_START = 2;
        protected const int SERVICE_HUNG_ON_START = 5;
        protected const int SERVICE_STARTED = 1;
        protected const int SERVICE_STOPPED = 3;
        protected const int SERVICE_STOPPED_UNEXPECTEDLY = 4;
        /// <summary>
        /// {0} gets the table name and {1} the cutoff text, which CONVERT style 120 reads as
        /// year-month-day hour:minute:second. Both are spliced in with string.Format, so only the
        /// fixed table names passed by the loops belong in {0}.
        /// </summary>
        protected const string SQL_MAINTENANCE = @"DELETE FROM {0} WHERE EVENT_DATE < CONVERT(datetime, '{1}', 120)";
        /// <summary>
        /// Static, so it is shared by every instance of this class. Starting far in the past makes
        /// the very first lookup run a refresh pass, which over an empty table does nothing except
        /// set this timer.
        /// </summary>
        protected static DateTime lastCRMICheck = new DateTime(1980, 1, 1);
        /// <summary>
        /// Maps an upper-cased computer name, exactly as passed in and including any domain suffix,
        /// to a non-empty group name. The refresh pass and the insert after a miss both lock this
        /// object, so they cannot interleave.
        /// </summary>
        protected Hashtable cacheComputerGroupInfo;
        /// <summary>
        /// Keyed by table name: cache_critical_events, cache_logons, cache_netfiltering and
        /// cache_services. The value is the GraphicsCacheObject, or an explicit null when that
        /// database could not be opened. The same strings are used by the Add methods,
        /// SaveEventsIntoDB and the purge SQL, so all of these must change together.
        /// </summary>
        protected Hashtable cacheObjects;


        /// <summary>
        /// Per-table time of the last purge. Each starts far in the past so that the first pass of
        /// its loop purges at once.
        /// </summary>
        protected DateTime lastMaintenanceTimeCriticalEvents = new DateTime(1980, 1, 1);
        protected DateTime lastMaintenanceTimeLogons = new DateTime(1980, 1, 1);
        protected DateTime lastMaintenanceTimeNetFiltering = new DateTime(1980, 1, 1);
        protected DateTime lastMaintenanceTimeNSM = new DateTime(1980, 1, 1);
        protected DateTime lastMaintenanceTimeServices = new DateTime(1980, 1, 1);
        protected Thread maintainCriticalEventsDashboardCache;
        /// <summary>
        /// Each loop checks its flag only at the top of a pass, so clearing a flag ends that thread
        /// after the current save or purge and any sleep in progress.
        /// </summary>
        protected bool maintainCriticalEventsCache = true;
        protected Thread maintainLogonsDashboardCache;
        protected bool maintainLogonsCache = true;
        protected Thread maintainNetfilteringDashboardCache;
        protected bool maintainNetFilteringCache = true;
        protected Thread maintainNSMDashboardCache;
        protected bool maintainNSMCache = true;
        protected Thread maintainServicesDashboardCache;
        protected bool maintainServicesCache = true;
        /// <summary>
        /// Used by GetComputerInfoFromCRMI for both the name lookup and the group lookup, on
        /// whichever caller thread adds a critical event.
        /// </summary>
        private ComputersManager computerMgr = new ComputersManager();

        /// <summary>
        /// Blocks until every database has been opened or rebuilt, one after another. A database
        /// that fails leaves only its own table without a cache object and thread; the other tables
        /// are unaffected.
        /// </summary>
        public GraphicsCacheMgr()
        {
            LANDETROLog.LogInfo("GraphicsCacheMgr ctor.");

            // Both tables are wrapped as synchronized because the Add methods write from caller
            // threads while the maintenance threads read cacheObjects.
            cacheObjects = Hashtable.Synchronized(new Hashtable());
            cacheComputerGroupInfo = Hashtable.Synchronized(new Hashtable());

            // open connections
            SqlCeConnection criticalEventsConnection = CreateCriticalEventsConnection();
            // Each Create method returns an open connection, or null once rebuilding the file from
            // its blank copy has also failed.
            SqlCeConnection logonsConnection = CreateLogonsConnection();
            SqlCeConnection servicesConnection = CreateServicesConnection();
            SqlCeConnection nsmConnection = CreateNSMeventsConnection();
            SqlCeConnection netFilteringConnection = CreateNetfilteringConnection();


            // Each Start method takes over the connection it is given. A non-null one goes into a
            // new cache object, or for NSM is closed, and its thread starts. A null one leaves
            // that table with no thread.
            StartMaintainCriticalEvents(criticalEventsConnection);
            StartMaintainLogonsEvents(logonsConnection);
            StartMaintainServicesEvents(servicesConnection);
            StartMaintainNSMEvents(nsmConnection);
            StartMaintainNetFilteringEvents(netFilteringConnection);
        }

        /// <summary>
        /// Builds one row for cache_critical_events: it normalises the computer name, looks up the
        /// computer's group, and splits the event time into date and time columns. Any exception,
        /// including one from a null computer or a missing column, is logged here and not rethrown.
        /// </summary>
        public bool AddImportantEvent(int eventID, DateTime eventTime, string computer, string ruleName, string tableSource, int securityLevel)
        {
            LANDETROLog.LogInfo("New Row - AddImportantEvent");
            // The check comes before the group lookup, so an anonymised event leaves both the
            // cache and the group table untouched.
            if (EncryptionSettings.AnonymizeData)
                return false;

            bool returnValue = false;
            try
            {
                // The entry is null both when the constructor stored null after a failed
                // connection and when no entry exists at all.
                GraphicsCacheObject cacheObject = (GraphicsCacheObject) cacheObjects["cache_critical_events"];
                if (cacheObject == null)
                {
                    LANDETROLog.LogWarning("Cannot get cache for important events");
                    return false;
                }

                LANDETROLog.LogInfo("Processing critical event {0}", eventID);

                // If CreateNewRow returns null, the event is dropped without a log entry.
                DataRow row = cacheObject.CreateNewRow();
                if (row != null)
                {
                    row["EVENTID"] = eventID;
                    row["PC_ALERT_LEVEL"] = securityLevel;


                    // A dot selects the handling. "srv01" has no dot and is stored as is.
                    // "srv01.corp.local" fails IP parsing and is cut to "srv01". A dotted IP
                    // literal parses and is stored whole.
                    int posPoint = computer.IndexOf('.');
                    if (posPoint < 0)
                    {
                        // hostname - no point
                        row["COMPUTER_NAME"] = computer;
                    }
                    else
                    {
                        // we have a FQDN or IP - check if it's an IP, if not this means we have a FQDN
                        IPAddress ip;
                        if (IPAddress.TryParse(computer, out ip) == false)
                            row["COMPUTER_NAME"] = computer.Substring(0, posPoint);
                        else
                            row["COMPUTER_NAME"] = computer;
                    }
                    row["TABLE_SOURCE"] = tableSource;
                    row["RULE_NAME"] = ruleName;
                    // The group lookup below is given the full computer argument, not the
                    // shortened name stored above, so "srv01.corp.local" and "srv01" are separate
                    // keys in the group table. The lookup returns an empty string when no group is
                    // known.
                    row["COMPUTER_GROUP"] = "N/A";

                    // get computer group from CRMI and add to guess if not found
                    row["COMPUTER_GROUP"] = GetComputerGroupForComputer(computer);

                    // date is relevant from the event data
                    DateTime eventDate = new DateTime(eventTime.Year, eventTime.Month, eventTime.Day, 12, 0, 0);

                    //time is used in a gauge, only the time portion is relevant, all other data will be clipped
                    DateTime eventTimeOnly = new DateTime(1980, 1, 1, eventTime.Hour, eventTime.Minute, eventTime.Second);
                    // An event at 23:45:10 yields EVENT_DATE at 12:00:00 on the event's own day
                    // and EVENT_TIME 23:45:10 on a fixed day shared by all rows; sub-second parts
                    // are dropped. The purge compares EVENT_DATE, so the noon hour decides whether
                    // rows from the boundary day survive.
                    row["EVENT_DATE"] = eventDate;
                    row["EVENT_TIME"] = eventTimeOnly;

                    // The row only enters the in-memory cache here. It reaches the database file
                    // when the maintenance thread next calls SaveData through SaveEventsIntoDB.
                    cacheObject.AddRowToTable(row);
                }
                   
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: unexpected error adding important event to cache {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
            }

            return returnValue;
        }

        /// <summary>
        /// Builds one cache_logons row; where the account and domain sit in extTags depends on the
        /// event id. A list too short for the indices used throws ArgumentOutOfRangeException,
        /// which the catch logs.
        /// </summary>
        public bool AddLogonEvent(int eventID, DateTime eventTime, string computer, bool inWorkHours, List<string> extTags)
        {
            LANDETROLog.LogInfo("New Row - AddLogonEvent");
            if (EncryptionSettings.AnonymizeData)
                return false;

            bool returnValue = false;
            try
            {
                GraphicsCacheObject cacheObject = (GraphicsCacheObject) cacheObjects["cache_logons"];
                if (cacheObject == null)
                {
                    LANDETROLog.LogWarning("Cannot get cache for logons");
                    return false;
                }

                LANDETROLog.LogInfo("Processing logon event {0}", eventID);

                // Successful logon
                bool success = false;
                string username = string.Empty;
                string domain = string.Empty;
                // This id is tested before the range check because it lies inside 528–540, where
                // it would otherwise be recorded as a failed logon.
                if (eventID == 538)
                    return returnValue; // skip this event to avoid duplicated logons.
                
                // Inside 528–540 only 528 and 540 count as successful and get CATEGORY 1. Any
                // other id in the range, such as 529, is stored with CATEGORY 0.
                if (eventID >= 528 && eventID <= 540)
                {
                    // security event - get account and domain fields from the generic XML
                    username = extTags[0];
                    // In this range the account is at index 0 and the domain at index 1, so
                    // extTags needs at least two entries.
                    domain = extTags[1];
                    if (eventID == 528 || eventID == 540)
                        success = true;
                }
                else if (eventID == 4624)
                {
                    // unified security log
                    username = extTags[5];
                    // For 4624 and 4625 the account is at index 5 and the domain at index 6, so
                    // seven entries are needed; only 4624 is treated as a success.
                    domain = extTags[6];
                    success = true;
                }
                else if (eventID == 4625)
                {
                    username = extTags[5];
                    domain = extTags[6];
                }
                else
                {
                    // Every id outside the cases above produces no row.
                    return returnValue;
                }

                if (domain.Length > 0) 
                    username = domain + @"\" + username;

                DataRow row = cacheObject.CreateNewRow();
                if (row != null)
                {
                    row["EVENTID"] = eventID;
                    // Both booleans are stored as integers, 1 for true and 0 for false.
                    row["IN_WORK_HOURS"] = inWorkHours ? 1 : 0;
                    row["CATEGORY"] = success ? 1 : 0;
                    // The computer is stored unchanged here, and no group is looked up, unlike in
                    // AddImportantEvent.
                    row["SCANNED_COMPUTER"] = computer;
                    if (username.Length > 0)
                        row["USERNAME"] = username;
                    else
                        row["USERNAME"] = "N/A";

                    // date is relevant from the event data
                    DateTime eventDate = new DateTime(eventTime.Year, eventTime.Month, eventTime.Day, 12, 0, 0);

                    //time is used in a gauge, only the time portion is relevant, all other data will be clipped
                    DateTime eventTimeOnly = new DateTime(1980, 1, 1, eventTime.Hour, eventTime.Minute, eventTime.Second);
                    row["EVENT_DATE"] = eventDate;
                    row["EVENT_TIME"] = eventTimeOnly;

                    // As with the other tables, the row is written to the database file later by
                    // the logons maintenance thread.
                    cacheObject.AddRowToTable(row);
                }
                    
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: unexpected error adding logon event to cache {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
            }
            
            return returnValue;
        }

        /// <summary>
        /// Caches only event 5156. It reads relExtTags at indices 1, 2, 3, 5, 6 and 7, so the list
        /// must have at least eight entries; otherwise the index exception is logged by the catch.
        /// </summary>
        public bool AddNetworkEvent(int eventID, DateTime eventTime, string computer, string userName, List<string> relExtTags)
        {
            LANDETROLog.LogInfo("New Row - AddNetworkEvent");
            if (EncryptionSettings.AnonymizeData)
                return false;

            bool returnValue = false;
            try
            {
                // The id is checked before the cache lookup, so other ids return without the
                // missing-cache warning even when this table has no cache object.
                if (eventID != 5156)
                    return false;
                GraphicsCacheObject cacheObject = (GraphicsCacheObject) cacheObjects["cache_netfiltering"];
                if (cacheObject == null)
                {
                    LANDETROLog.LogWarning("Cannot get cache for network events");
                    return false;
                }

                LANDETROLog.LogInfo("Processing network event {0}", eventID);

                DataRow row = cacheObject.CreateNewRow();
                if (row != null)
                {
                    int temp = 0;

                    row["EVENTID"] = eventID;
                    // DIRECTION is 0 when the text at index 2 starts with an upper-case "I", and 1
                    // otherwise, including for an empty string or a lower-case "i".
                    row["DIRECTION"] = (relExtTags[2].StartsWith("I")) ? 0 : 1;
                    // TryParse sets temp to 0 when it fails, so "443" stores 443 while "" or "abc"
                    // stores 0. Reusing temp for PROTOCOL is therefore harmless.
                    int.TryParse(relExtTags[6], out temp);
                    row["PORT"] = temp;
                    int.TryParse(relExtTags[7], out temp);
                    row["PROTOCOL"] = temp;

                    // Computer, user and addresses are stored as given, with no shortening or
                    // group lookup.
                    row["COMPUTER"] = computer;
                    row["USERNAME"] = userName;
                    row["SOURCEADDR"] = relExtTags[3];
                    row["DESTADDR"] = relExtTags[5];
                    row["APPNAME"] = relExtTags[1];

                    // date is relevant from the event data
                    DateTime eventDate = new DateTime(eventTime.Year, eventTime.Month, eventTime.Day, 12, 0, 0);

                    //time is used in a gauge, only the time portion is relevant, all other data will be clipped
                    DateTime eventTimeOnly = new DateTime(1980, 1, 1, eventTime.Hour, eventTime.Minute, eventTime.Second);
                    row["EVENT_DATE"] = eventDate;
                    row["EVENT_TIME"] = eventTimeOnly;

                    cacheObject.AddRowToTable(row);
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: unexpected error adding network event to cache {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
            }

            return returnValue;
        }

        /// <summary>
        /// Maps the event id to one of the SERVICE_ flag values. A row is written only for cases
        /// that set a service name, and that name is always taken from _relExtTags[0].
        /// </summary>
        public bool AddServiceEvent(int _eventID, DateTime _eventTime, string _computer, List<string> _relExtTags)
        {

            LANDETROLog.LogInfo("New Row - AddServiceEvent");

            if (EncryptionSettings.AnonymizeData)
                return false;

            LANDETROLog.LogInfo("Processing service event {0}", _eventID);

            bool returnValue = false;
    
            try
            {
                GraphicsCacheObject cacheObject = (GraphicsCacheObject) cacheObjects["cache_services"];
                if (cacheObject == null)
                {
                    LANDETROLog.LogWarning("Cannot get cache for service events");
                    return false;
                }

                int eventType = 0;

                string service = string.Empty;
                // The ids fall into four stored groups plus ignored ones; adding an id means
                // placing it in one of these case lists.
                switch (_eventID)
                {
                    // These nine ids are stored with FLAGS 2.
                    case 7000:
                    case 7001:
                    case 7002:
                    case 7003:
                    case 7019:
                    case 7020:
                    case 7038:
                    case 7039:
                    case 7041:
                        service = _relExtTags[0];
                        eventType = SERVICE_FAILED_TO_START;
                        LANDETROLog.LogInfo("Service {0} failed to start", service);
                        break;
                    // These four ids are stored with FLAGS 4.
                    case 7023:
                        /* Service XXX terminated with error */
                    case 7024:
                        /* Service XXX terminated with error (service-specific) */
                    case 7031:
                        /* Service terminated unexpectedly */
                    case 7034:
                        /* Service terminated unexpectedly */
                        service = _relExtTags[0];
                        eventType = SERVICE_STOPPED_UNEXPECTEDLY;
                        LANDETROLog.LogInfo("Service {0} failed to start", service);
                        break;
                    // Stored with FLAGS 5, without a log line.
                    case 7022:
                        /* Service hung on start */
                        service = _relExtTags[0];
                        eventType = SERVICE_HUNG_ON_START;
                        break;
                    // The state text is at index 1 and only its first letter matters after
                    // upper-casing. "running" and "Running" both give FLAGS 1; anything else,
                    // including an empty string, gives FLAGS 3.
                    case 7036:
                        /* Service stopped / started */
                        service = _relExtTags[0];
                        string state = _relExtTags[1];
                        LANDETROLog.LogInfo("Got service name {0}, state {1} from {2}", service, state, _relExtTags[0]);

                        if (state.ToUpperInvariant().StartsWith("R"))
                            eventType = SERVICE_STARTED; // we have a start event
                        else
                            eventType = SERVICE_STOPPED; // active entries
                        break;
                    // These listed ids behave exactly like the default: the service name stays
                    // empty, so no row is written.
                    case 7021:
                    case 7032:
                    case 7033:
                    case 7035:
                    case 7037:
                    case 7040:
                    default:
                        break;
                }

                // An event whose tag at index 0 is an empty string is also dropped here.
                if (service.Length > 0)
                {
                    DataRow row = cacheObject.CreateNewRow();
                    if (row != null)
                    {
                        row["EVENTID"] = _eventID;
                        row["FLAGS"] = eventType;
                        row["SCANNED_COMPUTER"] = _computer;
                        row["SERVICENAME"] = service;

                        // date is relevant from the event data
                        DateTime eventDate = new DateTime(_eventTime.Year, _eventTime.Month, _eventTime.Day, 12, 0, 0);

                        //time is used in a gauge, only the time portion is relevant, all other data will be clipped
                        DateTime eventTime = new DateTime(1980, 1, 1, _eventTime.Hour, _eventTime.Minute, _eventTime.Second);
                        row["EVENT_DATE"] = eventDate;
                        row["EVENT_TIME"] = eventTime;

                        cacheObject.AddRowToTable(row);
                    }
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: unexpected error adding service event to cache {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the group name for a computer, or an empty string when none is found. Lookups
        /// are case-insensitive because every key and probe is upper-cased. On an exception it logs
        /// and returns whatever group it had found so far.
        /// </summary>
        protected string GetComputerGroupForComputer(string _computer)
        {
            string computerGroup = string.Empty;
   
            try
            {
                // Once the 60-second window has passed, every cached name is looked up again and
                // a found group replaces the cached one. An empty lookup keeps the old cached
                // group. A name not yet cached is then looked up as below.
                if ((DateTime.Now - lastCRMICheck).TotalSeconds > CRMI_CACHE_REFRESH_INTERVAL)
                {
                    // cache expired - refresh
                    string group = string.Empty;
                    // The timestamp is set before the pass starts, so a caller arriving during a
                    // slow pass sees the window as fresh and goes straight to the cached value.
                    lastCRMICheck = DateTime.Now;
                    // The lock is held across every remote lookup in the pass, so an insert after
                    // a miss on another thread waits until the whole pass ends.
                    lock (cacheComputerGroupInfo)
                    {
                        // The keys are copied, as storing a group changes the table.
                        foreach (string computer in new ArrayList(cacheComputerGroupInfo.Keys))
                        {
                            group = GetComputerInfoFromCRMI(computer);
                            if (!string.IsNullOrEmpty(group))
                                cacheComputerGroupInfo[computer] = group;
                            // Compares the stored upper-case key with the upper-cased argument, so
                            // "Srv01" matches the key "SRV01". If the argument is not yet a key,
                            // nothing is set here and the miss path below handles it.
                            if (computer == _computer.ToUpperInvariant())
                            {
                                computerGroup = group;
                                if (string.IsNullOrEmpty(group))
                                    computerGroup = (string) cacheComputerGroupInfo[computer];
                            }
                        }
                    }
                }
                // Because only non-empty groups are ever stored, an empty result here means either
                // that no refresh ran or that the name was not in the table.
                if (string.IsNullOrEmpty(computerGroup))
                {
                    // just get from cache
                    if (cacheComputerGroupInfo.ContainsKey(_computer.ToUpperInvariant()))
                    {
                        // Served without a remote call, so a group change made in ComputersManager
                        // is seen only after the next refresh pass.
                        return (string) cacheComputerGroupInfo[_computer.ToUpperInvariant()];
                    }

                    // get the computer first from CRMI - in case we didn't manage to retrieve the 
                    //computer group, we're looking for something like a guess
                    computerGroup = GetComputerInfoFromCRMI(_computer);
                    // Only a non-empty result is cached, so a computer without a group is looked
                    // up remotely again on every call until one is found.
                    if (!string.IsNullOrEmpty(computerGroup))
                    {
                        // add to the cache
                        lock (cacheComputerGroupInfo)
                        {
                            cacheComputerGroupInfo[_computer.ToUpperInvariant()] = computerGroup;
                        }
                    }

                }
                   
            }
            catch(Exception ex)
            {
                LANDETROLog.LogException(ex);
            }

            return computerGroup;
        }

        /// <summary>
        /// Resolves a name in two steps, first to a computer record and then from its GroupId to a
        /// group record. It returns an empty string when either record is null or a call throws;
        /// the exception is logged.
        /// </summary>
        protected string GetComputerInfoFromCRMI(string computer)
        {
            string computerGroup = string.Empty;
            try
            {
                ComputerInfo c = computerMgr.GetComputerByName(computer);

                if (c != null)
                {

                    // determine group
                    ComputerGroupInfo g = computerMgr.GetGroup(c.GroupId);
                    if (g != null)
                    {
                        return g.Name;
                    }
                }
            }
            catch(Exception ex)
            {
                LANDETROLog.LogException(ex);
            }
            return computerGroup;
        }

        /// <summary>
        /// Alternates between two branches on each pass. When the purge interval has passed it
        /// deletes old rows; otherwise it saves the cache and sleeps 30 s. The purge branch does
        /// not sleep, so the next pass saves at once because the timestamp was just updated. The
        /// outer catch keeps the thread alive after any error.
        /// </summary>
        protected void MaintainCriticalEventsCaches()
        {
            LANDETROLog.LogInfo("MaintainCriticalEventsCaches - ENTER");

            while (maintainCriticalEventsCache)
            {
                try
                {
                    // The first pass purges because the timestamp starts far in the past. After
                    // that, with 30 s sleeps between saves, about 21600 / 30 = 720 saves run
                    // between purges, plus whatever time the saves take.
                    if ((DateTime.Now - lastMaintenanceTimeCriticalEvents).TotalSeconds >= MAINTENANCE_INTERVAL)
                    {
                        LANDETROLog.LogInfo("MaintainCriticalEventsCaches - delete data");
                        // Each pass opens its own connection from the connection string rather
                        // than the one given to the cache object. The using block disposes it even
                        // when something throws.
                        using (SqlCeConnection conn = new SqlCeConnection(Config.DashboardCacheCriticalEventsConnectionString))
                        {
                            conn.Open();
                            if (conn != null)
                            {

                                LANDETROLog.LogInfo("Performing maintenance - last time was on {0}", lastMaintenanceTimeCriticalEvents);
                                // The timestamp is updated before the delete runs, so a failed
                                // delete is not retried until the next interval.
                                lastMaintenanceTimeCriticalEvents = DateTime.Now; // update maintenance time
                                // A purge at 15:00 sets the cutoff to 15:00 seven days back. Rows
                                // from that day have EVENT_DATE at 12:00 and are deleted, whereas
                                // a purge at 09:00 keeps them until the next purge.
                                DateTime dateToDeleteFrom = lastMaintenanceTimeCriticalEvents.AddDays(-MAINTENANCE_TIMEFRAME);
                                try
                                {
                                    using (var tran = conn.BeginTransaction(IsolationLevel.Serializable))
                                    {
                                        using (var cmd = conn.CreateCommand())
                                        {
                                            cmd.Transaction = tran;
                                            // The cutoff text is assembled from the numeric fields
                                            // in year-month-day hour:minute:second order, so it
                                            // does not depend on the current culture's date
                                            // format.
                                            cmd.CommandText = string.Format(SQL_MAINTENANCE, "cache_critical_events",
                                                                 string.Format("{0}-{1}-{2} {3}:{4}:{5}", dateToDeleteFrom.Year, dateToDeleteFrom.Month, dateToDeleteFrom.Day, dateToDeleteFrom.Hour, dateToDeleteFrom.Minute, dateToDeleteFrom.Second));
                                            cmd.ExecuteNonQuery();
                                            // CommitMode.Immediate makes SQL Server Compact flush
                                            // the delete to the file during the commit.
                                            tran.Commit(CommitMode.Immediate);
                                            LANDETROLog.LogInfo("Critical events cache table maintenance done.");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LANDETROLog.LogError("Could not perform maintenance on the critical events cache database, exception - Type: {0}, Message: {1}, Inner exception: {2}",
                                                    ex.GetType(), ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
                                }
                            }
                            conn.Close();
                        }
                    }
                    else
                    {
                        try
                        {
                            using (SqlCeConnection conn = new SqlCeConnection(Config.DashboardCacheCriticalEventsConnectionString))
                            {
                                LANDETROLog.LogInfo("opened connection with string {0}: ", Config.DashboardCacheCriticalEventsConnectionString);

                                conn.Open();
                                // The serializable transaction is handed to SaveEventsIntoDB and
                                // committed only if it returns true. Otherwise the using block
                                // disposes it uncommitted, which rolls back whatever SaveData
                                // wrote.
                                using (SqlCeTransaction tran = conn.BeginTransaction(IsolationLevel.Serializable))
                                {
                                    bool shouldCommit = true;
                                    shouldCommit = SaveEventsIntoDB(conn, tran, "cache_critical_events");
                                    if (shouldCommit)
                                    {
                                        // we did not encounter issues
                                        tran.Commit(CommitMode.Immediate);
                                    }
                                }

                                conn.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed save is only logged; the loop sleeps and tries again on the
                            // next pass.
                            LANDETROLog.LogError("Could not save to critical events cache database, exception - Type: {0}, Message: {1}, Inner exception: {2}",
                                            ex.GetType(), ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
                        }
                        // wait
                        Thread.Sleep(30000);
                    }
                }
                catch (Exception ex)
                {
                    // Catches failures outside the inner try blocks, such as conn.Open in the
                    // purge branch, so that the thread keeps looping.
                    LANDETROLog.LogError("ERROR: unexpected maintaining critical events cache, error: {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
                }
            }

            LANDETROLog.LogInfo("MaintainCriticalEventsCaches thread finished");
        }

        /// <summary>
        /// Runs the same purge-or-save cycle as MaintainCriticalEventsCaches against the logons
        /// database and the cache_logons table, with its own purge timestamp so that its purges are
        /// timed independently.
        /// </summary>
        protected void MaintainLogonsCaches()
        {
            LANDETROLog.LogInfo("MaintainLogonsCaches - ENTER");

            while (maintainLogonsCache)
            {
                try
                {
                    if ((DateTime.Now - lastMaintenanceTimeLogons).TotalSeconds >= MAINTENANCE_INTERVAL)
                    {
                        LANDETROLog.LogInfo("MaintainLogonsCaches - delete data");
                        using (SqlCeConnection conn = new SqlCeConnection(Config.DashboardCacheLogonsConnectionString))
                        {
                            conn.Open();
                            if (conn != null)
                            {

                                LANDETROLog.LogInfo("Performing maintenance - last time was on {0}", lastMaintenanceTimeLogons);
                                // As for critical events, the time is recorded before the delete,
                                // so a failed delete waits a full interval.
                                lastMaintenanceTimeLogons = DateTime.Now; // update maintenance time
                                DateTime dateToDeleteFrom = lastMaintenanceTimeLogons.AddDays(-MAINTENANCE_TIMEFRAME);
                                try
                                {
                                    using (var tran = conn.BeginTransaction(IsolationLevel.Serializable))
                                    {
                                        using (var cmd = conn.CreateCommand())
                                        {
                                            cmd.Transaction = tran;
                                            // The table name must match the cache_logons key used
                                            // in StartMaintainLogonsEvents, AddLogonEvent and the
                                            // save call below.
                                            cmd.CommandText = string.Format(SQL_MAINTENANCE, "cache_logons",
                                                                 string.Format("{0}-{1}-{2} {3}:{4}:{5}", dateToDeleteFrom.Year, dateToDeleteFrom.Month, dateToDeleteFrom.Day, dateToDeleteFrom.Hour, dateToDeleteFrom.Minute, dateToDeleteFrom.Second));
                                            cmd.ExecuteNonQuery();
                                            tran.Commit(CommitMode.Immediate);
                                            LANDETROLog.LogInfo("Logon cache table maintenance done.");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LANDETROLog.LogError("Could not perform maintenance on the logon cache database, exception - Type: {0}, Message: {1}, Inner exception: {2}",
                                                    ex.GetType(), ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
                                }
                            }
                            conn.Close();
                        }
                    }
                    else
                    {
                        try
                        {
                            using (SqlCeConnection conn = new SqlCeConnection(Config.DashboardCacheLogonsConnectionString))
                            {
                                conn.Open();
                                using (SqlCeTransaction tran = conn.BeginTransaction(IsolationLevel.Serializable))
                                {
                                    bool shouldCommit = true;
                                    // Commit happens only when the cache object reports a
                                    // successful save; otherwise disposing the transaction
                                    // discards the writes.
                                    shouldCommit = SaveEventsIntoDB(conn, tran, "cache_logons");
                                    LANDETROLog.LogInfo(tran.ToString());

                                    if (shouldCommit)
                                    {
                                        // we did not encounter issues
                                        tran.Commit(CommitMode.Immediate);
                                    }
                                }

                                conn.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            LANDETROLog.LogError("Could not save to logons cache database, exception - Type: {0}, Message: {1}, Inner exception: {2}",
                                            ex.GetType(), ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
                        }
                        // wait
                        Thread.Sleep(30000);
                    }
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("ERROR: unexpected maintaining logon cache, error: {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
                }
            }

            LANDETROLog.LogInfo("MaintainLogonsCaches thread finished");
        }

        /// <summary>
        /// Runs the same purge-or-save cycle against the network-filtering database and
        /// cache_netfiltering, with its own purge timestamp.
        /// </summary>
        protected void MaintainNetFilteringCaches()
        {
            LANDETROLog.LogInfo("MaintainNetFilteringCaches - ENTER");

            while (maintainNetFilteringCache)
            {
                try
                {
                    if ((DateTime.Now - lastMaintenanceTimeNetFiltering).TotalSeconds >= MAINTENANCE_INTERVAL)
                    {
                        LANDETROLog.LogInfo("MaintainNetFilteringCaches - delete data");
                        using (SqlCeConnection conn = new SqlCeConnection(Config.DashboardCacheNetFilteringConnectionString))
                        {
                            conn.Open();
                            if (conn != null)
                            {

                                LANDETROLog.LogInfo("Performing maintenance - last time was on {0}", lastMaintenanceTimeNetFiltering);
                                lastMaintenanceTimeNetFiltering = DateTime.Now; // update maintenance time
                                DateTime dateToDeleteFrom = lastMaintenanceTimeNetFiltering.AddDays(-MAINTENANCE_TIMEFRAME);
                                try
                                {
                                    using (var tran = conn.BeginTransaction(IsolationLevel.Serializable))
                                    {
                                        using (var cmd = conn.CreateCommand())
                                        {
                                            cmd.Transaction = tran;
                                            // The table name must match the cache_netfiltering key
                                            // used in StartMaintainNetFilteringEvents and
                                            // AddNetworkEvent.
                                            cmd.CommandText = string.Format(SQL_MAINTENANCE, "cache_netfiltering",
                                                                 string.Format("{0}-{1}-{2} {3}:{4}:{5}", dateToDeleteFrom.Year, dateToDeleteFrom.Month, dateToDeleteFrom.Day, dateToDeleteFrom.Hour, dateToDeleteFrom.Minute, dateToDeleteFrom.Second));
                                            cmd.ExecuteNonQuery();
                                            tran.Commit(CommitMode.Immediate);
                                            LANDETROLog.LogInfo("NetFiltering cache table maintenance done.");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LANDETROLog.LogError("Could not perform maintenance on the netFiltering cache database, exception - Type: {0}, Message: {1}, Inner exception: {2}",
                                                    ex.GetType(), ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
                                }
                            }
                            conn.Close();
                        }
                    }
                    else
                    {
                        try
                        {
                            using (SqlCeConnection conn = new SqlCeConnection(Config.DashboardCacheNetFilteringConnectionString))
                            {
                                LANDETROLog.LogInfo("opened connection with string {0}: ", Config.DashboardCacheNetFilteringConnectionString);

                                conn.Open();
                                using (SqlCeTransaction tran = conn.BeginTransaction(IsolationLevel.Serializable))
                                {
                                    bool shouldCommit = true;
                                    // As in the other loops, a false result leaves the transaction
                                    // uncommitted.
                                    shouldCommit = SaveEventsIntoDB(conn, tran, "cache_netfiltering");
                                    LANDETROLog.LogInfo(tran.ToString());

                                    if (shouldCommit)
                                    {
                                        // we did not encounter issues
                                        tran.Commit(CommitMode.Immediate);
                                    }
                                }

                                conn.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            LANDETROLog.LogError("Could not save to netFiltering cache database, exception - Type: {0}, Message: {1}, Inner exception: {2}",
                                            ex.GetType(), ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
                        }
                        // wait
                        Thread.Sleep(30000);
                    }
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("ERROR: unexpected maintaining netFiltering cache, error: {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
                }
            }

            LANDETROLog.LogInfo("MaintainNetFilteringCaches thread finished");
        }

        /// <summary>
        /// Only purges cache_nsm; it never saves anything, because no NSM cache object is
        /// registered and no Add method here writes that table. It sleeps 1 s after every pass,
        /// purge or not.
        /// </summary>
        protected void MaintainNSMCaches()
        {
            LANDETROLog.LogInfo("MaintainNSMCaches - ENTER");

            while (maintainNSMCache)
            {
                try
                {
                    // With 1 s sleeps the elapsed-time check runs about once per second, and a
                    // delete happens about every 21600 passes.
                    if ((DateTime.Now - lastMaintenanceTimeNSM).TotalSeconds >= MAINTENANCE_INTERVAL)
                    {
                        LANDETROLog.LogInfo("MaintainNSMCaches - delete data");
                        using (SqlCeConnection conn = new SqlCeConnection(Config.DashboardCacheNSMConnectionString))
                        {
                            conn.Open();
                            if (conn != null)
                            {

                                LANDETROLog.LogInfo("Performing maintenance - last time was on {0}", lastMaintenanceTimeNSM);
                                lastMaintenanceTimeNSM = DateTime.Now; // update maintenance time
                                DateTime dateToDeleteFrom = lastMaintenanceTimeNSM.AddDays(-MAINTENANCE_TIMEFRAME);
                                try
                                {
                                    using (var tran = conn.BeginTransaction(IsolationLevel.Serializable))
                                    {
                                        using (var cmd = conn.CreateCommand())
                                        {
                                            cmd.Transaction = tran;
                                            // Uses the same cutoff rule as the other tables: rows
                                            // whose EVENT_DATE is more than seven days older than
                                            // the purge time are removed.
                                            cmd.CommandText = string.Format(SQL_MAINTENANCE, "cache_nsm",
                                                                 string.Format("{0}-{1}-{2} {3}:{4}:{5}", dateToDeleteFrom.Year, dateToDeleteFrom.Month, dateToDeleteFrom.Day, dateToDeleteFrom.Hour, dateToDeleteFrom.Minute, dateToDeleteFrom.Second));
                                            cmd.ExecuteNonQuery();
                                            tran.Commit(CommitMode.Immediate);
                                            LANDETROLog.LogInfo("NSM cache table maintenance done.");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LANDETROLog.LogError("Could not perform maintenance on the nsm cache database, exception - Type: {0}, Message: {1}, Inner exception: {2}",
                                                    ex.GetType(), ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
                                }
                            }
                            conn.Close();
                        }
                    }

                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("ERROR: unexpected maintaining nsm cache, error: {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
                }

                // wait
                Thread.Sleep(1000);
            }

            LANDETROLog.LogInfo("MaintainNSMCaches thread finished");
        }

        /// <summary>
        /// Runs the same purge-or-save cycle against the services database and cache_services;
        /// unlike the others, its purge branch writes no entry log line.
        /// </summary>
        protected void MaintainServicesCaches()
        {
            LANDETROLog.LogInfo("MaintainServicesCaches - ENTER");

            while (maintainServicesCache)
            {
                try
                {
                    if ((DateTime.Now - lastMaintenanceTimeServices).TotalSeconds >= MAINTENANCE_INTERVAL)
                    {
                        using (SqlCeConnection conn = new SqlCeConnection(Config.DashboardCacheServicesConnectionString))
                        {
                            conn.Open();
                            if (conn != null)
                            {

                                LANDETROLog.LogInfo("Performing maintenance - last time was on {0}", lastMaintenanceTimeServices);
                                lastMaintenanceTimeServices = DateTime.Now; // update maintenance time
                                DateTime dateToDeleteFrom = lastMaintenanceTimeServices.AddDays(-MAINTENANCE_TIMEFRAME);
                                try
                                {
                                    using (var tran = conn.BeginTransaction(IsolationLevel.Serializable))
                                    {
                                        using (var cmd = conn.CreateCommand())
                                        {
                                            cmd.Transaction = tran;
                                            // The table name must match the cache_services key
                                            // used in StartMaintainServicesEvents and
                                            // AddServiceEvent.
                                            cmd.CommandText = string.Format(SQL_MAINTENANCE, "cache_services",
                                                                 string.Format("{0}-{1}-{2} {3}:{4}:{5}", dateToDeleteFrom.Year, dateToDeleteFrom.Month, dateToDeleteFrom.Day, dateToDeleteFrom.Hour, dateToDeleteFrom.Minute, dateToDeleteFrom.Second));
                                            cmd.ExecuteNonQuery();
                                            tran.Commit(CommitMode.Immediate);
                                            LANDETROLog.LogInfo("Services cache table maintenance done.");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LANDETROLog.LogError("Could not perform maintenance on the services cache database, exception - Type: {0}, Message: {1}, Inner exception: {2}",
                                                    ex.GetType(), ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
                                }
                            }
                            conn.Close();
                        }
                    }
                    else
                    {
                        try
                        {
                            using (SqlCeConnection conn = new SqlCeConnection(Config.DashboardCacheServicesConnectionString))
                            {
                                LANDETROLog.LogInfo("opened connection with string {0}: ", Config.DashboardCacheServicesConnectionString);

                                conn.Open();
                                using (SqlCeTransaction tran = conn.BeginTransaction(IsolationLevel.Serializable))
                                {
                                    bool shouldCommit = true;
                                    // Commit follows only a true result, as in the other loops.
                                    shouldCommit = SaveEventsIntoDB(conn, tran, "cache_services");
                                    LANDETROLog.LogInfo(tran.ToString());

                                    if (shouldCommit)
                                    {
                                        // we did not encounter issues
                                        tran.Commit(CommitMode.Immediate);
                                    }
                                }

                                conn.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            LANDETROLog.LogError("Could not save to services cache database, exception - Type: {0}, Message: {1}, Inner exception: {2}",
                                            ex.GetType(), ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
                        }
                        // wait
                        Thread.Sleep(30000);
                    }
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("ERROR: unexpected maintaining service cache, error: {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
                }
            }

            LANDETROLog.LogInfo("MaintainServicesCaches thread finished");
        }

        /// <summary>
        /// Looks up the cache object by table name and returns the result of its SaveData on the
        /// caller's connection and transaction. The result is false when the entry is missing or
        /// null, is not a GraphicsCacheObject, SaveData returns false, or SaveData throws. Only the
        /// missing case and the exception are logged.
        /// </summary>
        protected bool SaveEventsIntoDB(SqlCeConnection conn, SqlCeTransaction tx, string cacheTable)
        {
            bool returnValue = false;
            try
            {
                object cache = cacheObjects[cacheTable];
                if (cache != null && cache is GraphicsCacheObject)
                {
                    LANDETROLog.LogInfo("Saving cache object");
                    // The callers commit only on a true result here, so SaveData decides whether
                    // its writes are kept.
                    returnValue = ((GraphicsCacheObject) cache).SaveData(conn, tx);
                    if (returnValue)
                    {
                        LANDETROLog.LogInfo("Successfully saved data for cache {0}", cacheTable);
                        return true;
                    }
                }
                else
                {
                    LANDETROLog.LogInfo("Data was NOT successfully saved for cache {0}", cacheTable);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: unexpected error saving event into db, error: {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Returns an open connection that the caller then owns, or null. If opening throws, the
        /// database file is replaced by its blank copy and opened again.
        /// </summary>
        private SqlCeConnection CreateCriticalEventsConnection()
        {
            SqlCeConnection conn = null;

            try
            {
                conn = new SqlCeConnection(Config.DashboardCacheCriticalEventsConnectionString);

                // open the connection
                conn.Open();
                // A connection that opens without error but reports a state other than Open is
                // returned as null, and no rebuild is attempted.
                if (conn.State != ConnectionState.Open)
                {
                    conn = null;
                }
            }
            catch (Exception ex)
            {
                // The connection string is logged with the error, so a log reader can see which
                // database file was involved.
                LANDETROLog.LogError("Error establishing database connection {0}, {1}. Connection string: {2}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty, Config.DashboardCacheCriticalEventsConnectionString);
                LANDETROLog.LogInfo("Attempting recovery");

                // try to recreate the database
                try
                {
                    // delete the old one if exists
                    if (File.Exists(Config.DataFolder_OperationalDashboard + @"\" + Config.DashboardCriticalEventsDbName))
                    {
                        // Deleting the existing file discards every row already stored for this
                        // table.
                        File.Delete(Config.DataFolder_OperationalDashboard + @"\" + Config.DashboardCriticalEventsDbName);
                    }
                    // File.Copy without overwrite throws when the target exists, which is why the
                    // old file is deleted first. The blank copy must already be present in the
                    // same folder.
                    File.Copy(Config.DataFolder_OperationalDashboard + @"\" + Config.DashboardBlankCriticalEventsDbName,
                              Config.DataFolder_OperationalDashboard + @"\" + Config.DashboardCriticalEventsDbName);
                    conn = new SqlCeConnection(Config.DashboardCacheCriticalEventsConnectionString);
                    conn.Open();
                }
                catch (Exception exception)
                {
                    // After this second failure the table runs with no cache object and no thread.
                    LANDETROLog.LogError("Error opening cache database: {0}", exception.ToString());
                    conn = null;
                }
            }
            return conn;
        }

        /// <summary>
        /// Uses the same open-or-rebuild steps as CreateCriticalEventsConnection, for the logons
        /// database and its blank copy.
        /// </summary>
        private SqlCeConnection CreateLogonsConnection()
        {
            SqlCeConnection conn = null;

            try
            {
                conn = new SqlCeConnection(Config.DashboardCacheLogonsConnectionString);

                // open the connection
                conn.Open();
                if (conn.State != ConnectionState.Open)
                {
                    conn = null;
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Error establishing database connection {0}, {1}. Connection string: {2}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty, Config.DashboardCacheLogonsConnectionString);
                LANDETROLog.LogInfo("Attempting recovery");

                // try to recreate the database
                try
                {
                    // delete the old one if exists
                    if (File.Exists(Config.DataFolder_OperationalDashboard + @"\" + Config.DashboardLogonsDbName))
                    {
                        // A rebuild drops all stored logon rows.
                        File.Delete(Config.DataFolder_OperationalDashboard + @"\" + Config.DashboardLogonsDbName);
                    }
                    File.Copy(Config.DataFolder_OperationalDashboard + @"\" + Config.DashboardBlankLogonsDbName,
                              Config.DataFolder_OperationalDashboard + @"\" + Config.DashboardLogonsDbName);
                    conn = new SqlCeConnection(Config.DashboardCacheLogonsConnectionString);
                    conn.Open();
                }
                catch (Exception exception)
                {
                    LANDETROLog.LogError("Error opening cache database: {0}", exception.ToString());
                    conn = null;
                }
            }
            return conn;
        }

        /// <summary>
        /// Uses the same open-or-rebuild steps, for the network-filtering database and its blank
        /// copy.
        /// </summary>
        private SqlCeConnection CreateNetfilteringConnection()
        {
            SqlCeConnection conn = null;

            try
            {
                conn = new SqlCeConnection(Config.DashboardCacheNetFilteringConnectionString);

                // open the connection
                conn.Open();
                if (conn.State != ConnectionState.Open)
                {
                    conn = null;
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Error establishing database connection {0}, {1}. Connection string: {2}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty, Config.DashboardCacheNetFilteringConnectionString);
                LANDETROLog.LogInfo("Attempting recovery");

                // try to recreate the database
                try
                {
                    // delete the old one if exists
                    if (File.Exists(Config.DataFolder_OperationalDashboard + @"\" + Config.DashboardNetFilteringDbName))
                    {
                        // A rebuild drops all stored network-filtering rows.
                        File.Delete(Config.DataFolder_OperationalDashboard + @"\" + Config.DashboardNetFilteringDbName);
                    }
                    File.Copy(Config.DataFolder_OperationalDashboard + @"\" + Config.DashboardBlankNetFilteringDbName,
                              Config.DataFolder_OperationalDashboard + @"\" + Config.DashboardNetFilteringDbName);
                    conn = new SqlCeConnection(Config.DashboardCacheNetFilteringConnectionString);
                    conn.Open();
                }
                catch (Exception exception)
                {
                    LANDETROLog.LogError("Error opening cache database: {0}", exception.ToString());
                    conn = null;
                }
            }
            return conn;
        }

        /// <summary>
        /// Uses the same open-or-rebuild steps, for the NSM database. Its only effect is to decide
        /// whether the NSM purge thread starts.
        /// </summary>
        private SqlCeConnection CreateNSMeventsConnection()
        {
            SqlCeConnection conn = null;

            try
            {
                conn = new SqlCeConnection(Config.DashboardCacheNSMConnectionString);

                // open the connection
                conn.Open();
                if (conn.State != ConnectionState.Open)
                {
                    conn = null;
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Error establishing database connection {0}, {1}. Connection string: {2}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty, Config.DashboardCacheNSMConnectionString);
                LANDETROLog.LogInfo("Attempting recovery");

                // try to recreate the database
                try
                {
                    // delete the old one if exists
                    if (File.Exists(Config.DataFolder_OperationalDashboard + @"\" + Config.DashboardNSMDbName))
                    {
                        File.Delete(Config.DataFolder_OperationalDashboard + @"\" + Config.DashboardNSMDbName);
                    }
                    File.Copy(Config.DataFolder_OperationalDashboard + @"\" + Config.DashboardBlankNSMDbName,
                              Config.DataFolder_OperationalDashboard + @"\" + Config.DashboardNSMDbName);
                    conn = new SqlCeConnection(Config.DashboardCacheNSMConnectionString);
                    conn.Open();
                }
                catch (Exception exception)
                {
                    LANDETROLog.LogError("Error opening cache database: {0}", exception.ToString());
                    conn = null;
                }
            }
            return conn;
        }

        /// <summary>
        /// Uses the same open-or-rebuild steps, for the services database and its blank copy.
        /// </summary>
        private SqlCeConnection CreateServicesConnection()
        {
            SqlCeConnection conn = null;

            try
            {
                conn = new SqlCeConnection(Config.DashboardCacheServicesConnectionString);

                // open the connection
                conn.Open();
                if (conn.State != ConnectionState.Open)
                {
                    conn = null;
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Error establishing database connection {0}, {1}. Connection string: {2}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty, Config.DashboardCacheServicesConnectionString);
                LANDETROLog.LogInfo("Attempting recovery");

                // try to recreate the database
                try
                {
                    // delete the old one if exists
                    if (File.Exists(Config.DataFolder_OperationalDashboard + @"\" + Config.DashboardServicesDbName))
                    {
                        File.Delete(Config.DataFolder_OperationalDashboard + @"\" + Config.DashboardServicesDbName);
                    }
                    File.Copy(Config.DataFolder_OperationalDashboard + @"\" + Config.DashboardBlankServicesDbName,
                              Config.DataFolder_OperationalDashboard + @"\" + Config.DashboardServicesDbName);
                    conn = new SqlCeConnection(Config.DashboardCacheServicesConnectionString);
                    conn.Open();
                }
                catch (Exception exception)
                {
                    LANDETROLog.LogError("Error opening cache database: {0}", exception.ToString());
                    conn = null;
                }
            }
            return conn;
        }

        /// <summary>
        /// The cache object is registered before the thread starts, so the thread and any caller of
        /// AddImportantEvent find it under its key from the start.
        /// </summary>
        private void StartMaintainCriticalEvents(SqlCeConnection criticalEventsConnection)
        {
            if (criticalEventsConnection != null)
            {
                cacheObjects["cache_critical_events"] = new GraphicsCacheObject("cache_critical_events",
                                                                                criticalEventsConnection);

                this.maintainCriticalEventsDashboardCache = new Thread(new ThreadStart(this.MaintainCriticalEventsCaches));
                this.maintainCriticalEventsDashboardCache.Name = "Maintain Dashboard Critical events Cache";
                // Background threads do not keep the process running at exit, and this class never
                // joins them.
                this.maintainCriticalEventsDashboardCache.IsBackground = true;
                this.maintainCriticalEventsDashboardCache.Start();
            }
            else
            {
                // Storing an explicit null makes AddImportantEvent log its missing-cache warning
                // and return.
                cacheObjects["cache_critical_events"] = null;
                LANDETROLog.LogInfo(
                    "GraphicsCacheMgr ctor - since a database connection to  cache_critical_events could not be created, cache object will be null and no maintenance thread is required.");
            }
        }

        /// <summary>
        /// Follows the same steps as StartMaintainCriticalEvents for cache_logons, and the same
        /// ownership of the connection.
        /// </summary>
        private void StartMaintainLogonsEvents(SqlCeConnection logonsConnection)
        {
            if (logonsConnection != null)
            {
                cacheObjects["cache_logons"] = new GraphicsCacheObject("cache_logons",
                                                                       logonsConnection);

                this.maintainLogonsDashboardCache = new Thread(new ThreadStart(this.MaintainLogonsCaches));
                this.maintainLogonsDashboardCache.Name = "Maintain Dashboard Logons Cache";
                this.maintainLogonsDashboardCache.IsBackground = true;
                this.maintainLogonsDashboardCache.Start();
            }
            else
            {
                // With this null entry, AddLogonEvent logs a warning and returns.
                cacheObjects["cache_logons"] = null;
                LANDETROLog.LogInfo(
                    "GraphicsCacheMgr ctor - since a database connection to  cache_logons could not be created, cache object will be null and no maintenance thread is required.");
            }
        }

        /// <summary>
        /// Follows the same steps for cache_netfiltering.
        /// </summary>
        private void StartMaintainNetFilteringEvents(SqlCeConnection netFilteringConnection)
        {
            if (netFilteringConnection != null)
            {
                cacheObjects["cache_netfiltering"] = new GraphicsCacheObject("cache_netfiltering",
                                                                             netFilteringConnection);

                this.maintainNetfilteringDashboardCache = new Thread(new ThreadStart(this.MaintainNetFilteringCaches));
                this.maintainNetfilteringDashboardCache.Name = "Maintain Dashboard Net Filtering Cache";
                this.maintainNetfilteringDashboardCache.IsBackground = true;
                this.maintainNetfilteringDashboardCache.Start();
            }
            else
            {
                // With this null entry, AddNetworkEvent logs a warning for id 5156 and returns.
                cacheObjects["cache_netfiltering"] = null;
                LANDETROLog.LogInfo(
                    "GraphicsCacheMgr ctor - since a database connection to  cache_netfiltering could not be created, cache object will be null and no maintenance thread is required.");
            }
        }

        /// <summary>
        /// No cache object is registered for NSM. The connection only decides whether the purge
        /// thread starts, which opens its own, so it is closed here. There is no null entry or
        /// log message when it is null.
        /// </summary>
        private void StartMaintainNSMEvents(SqlCeConnection nsmConnection)
        {
            if (nsmConnection != null)
            {
                this.maintainNSMDashboardCache = new Thread(new ThreadStart(this.MaintainNSMCaches));
                this.maintainNSMDashboardCache.Name = "Maintain Dashboard NSM Cache";
                this.maintainNSMDashboardCache.IsBackground = true;
                this.maintainNSMDashboardCache.Start();
                nsmConnection.Close();

                LANDETROLog.LogInfo("GraphicsCacheMgr ctor NSM- Maintenance thread created. Initialization done.");
            }
        }

        /// <summary>
        /// Follows the same steps for cache_services.
        /// </summary>
        private void StartMaintainServicesEvents(SqlCeConnection servicesConnection)
        {
            if (servicesConnection != null)
            {
                cacheObjects["cache_services"] = new GraphicsCacheObject("cache_services",
                                                                         servicesConnection);

                this.maintainServicesDashboardCache = new Thread(new ThreadStart(this.MaintainServicesCaches));
                this.maintainServicesDashboardCache.Name = "Maintain Dashboard Services Cache";
                this.maintainServicesDashboardCache.IsBackground = true;
                this.maintainServicesDashboardCache.Start();
            }
            else
            {
                // With this null entry, AddServiceEvent logs a warning and returns.
                cacheObjects["cache_services"] = null;
                LANDETROLog.LogInfo(
                    "GraphicsCacheMgr ctor - since a database connection to  cache_services could not be created, cache object will be null and no maintenance thread is required.");
            }
        }
    }
}
