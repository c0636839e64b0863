using System;

namespace OraCollector
{
    /// <summary>
    /// An order as the collector schedules it: the server, its work hours and its maintenance.
    /// </summary>
    public class ScheduledOrder
    {
        public OracleOrder order;
        public bool markedForDeletion;
        public selmcrmi.NormalOpTimeEncoder notEncoder;
        /// <summary>
        /// Audit records older than this many days are deleted on the server; 0 turns it off.
        /// </summary>
        public int maintenanceIntervalInDays;
        public DateTime lastMaintenanceTime = DateTime.MinValue;
        public int maintenanceCheckInMinutes;
    }
}
