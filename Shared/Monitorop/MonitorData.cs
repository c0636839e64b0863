/*
 * Data types the monitor receives: a notification message, per-server message counts and per-log
 * scan statistics, each stamped with a time. Each class overrides ToString to give a one-line
 * summary, which is the text written when the object is logged as a notification.
 */
using System;

namespace Monitorop.MonitorData
{
    public enum MessageType
    {
        Info,
        Warning,
        Error
    }

    public enum MessageSource
    {
        Internal,
        External
    }

    /// <summary>
    /// A notification shown by the monitor.
    /// </summary>
    public class Message
    {
        public string JobId;
        public string LogName;
        public string Machine;
        public string MessageText;
        public DateTime TimeStamp;
        public MessageType Type;
        public MessageSource Source;

        public override string ToString()
        {
            // Gives "[Type] machine (log name): text"; JobId, TimeStamp and Source are left out.
            return String.Format("[{0}] {1} ({2}): {3}", Type, Machine, LogName, MessageText);
        }
    }

    /// <summary>
    /// Message counts of one server.
    /// </summary>
    public class ServerMessageInfo
    {
        public string Machine;
        public int ArchivedMessagesCount;
        public int MessagesCount;
        public int MessagesRejected;
        public MessageSource Source;
        public DateTime TimeStamp;

        public override string ToString()
        {
            // Source and TimeStamp are not in the summary.
            return String.Format("[Messages] {0}: {1} messages, {2} archived, {3} rejected", Machine, MessagesCount, ArchivedMessagesCount, MessagesRejected);
        }
    }

    /// <summary>
    /// Scan statistics of one log of one machine.
    /// </summary>
    public class MachineStats
    {
        public string Machine;
        public string LogName;
        public int UnclassifiedMessages;
        public int ScannedMessages;
        public bool IsScanning;
        public bool LastScanSucceded;
        public DateTime TimeStamp;
        public DateTime LastScanDate;

        public override string ToString()
        {
            // IsScanning, LastScanSucceded and the two dates are not in the summary.
            return String.Format("[Statistics] {0} ({1}): {2} scanned, {3} unclassified", Machine, LogName, ScannedMessages, UnclassifiedMessages);
        }
    }
}
