namespace OraCollector
{
    /// <summary>
    /// One Oracle server to collect the audit trail from. An empty userName asks for operating
    /// system authentication.
    /// </summary>
    public class OracleOrder
    {
        public string oracleServer;
        public int port = 1521;
        public string sidOrServiceName;
        public string userName;
        public string password;
        public bool useSID;
    }
}
