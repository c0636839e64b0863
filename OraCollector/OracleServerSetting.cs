using System;

namespace OraCollector
{
    /// <summary>
    /// Where the last scan of a server stopped; kept in OracleData\(server).xml.
    /// </summary>
    public class OracleServerSetting
    {
        public Int64 lastSessionID;
        public Int64 lastOperationID;
        public DateTime lastTimeStamp;
    }
}
