using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Xml.Linq;

namespace OraCollector
{
    /// <summary>
    /// Collects the audit trail of the Oracle servers named in an orders file:
    /// &lt;orders&gt;&lt;order server="" port="" service="" useSID="" user="" password=""
    /// maintenanceDays="" maintenanceCheckMinutes="" workDays="1111100" workFrom="8" workTo="18"/&gt;&lt;/orders&gt;
    /// </summary>
    public class OracleCollector
    {
        /// <summary>
        /// Volatile so that a stop set on another thread is seen by Run. It is read only between
        /// orders, so an audit already under way runs to its end.
        /// </summary>
        public volatile bool stopListening = false;
        public string sqlServerLogName = "Oracle audit";
        public ResourceManager resStrings = new ResourceManager(typeof(OracleCollector));
        public readonly List<ScheduledOrder> orders;

        public OracleCollector(string ordersFile)
        {
            // A missing attribute takes the default shown. A present one that does not parse as
            // its cast type throws, and then no order is loaded. The default maintenanceDays of 0
            // turns maintenance off.
            orders = XDocument.Load(ordersFile).Root.Elements("order").Select(e => new ScheduledOrder
            {
                order = new OracleOrder
                {
                    oracleServer = (string)e.Attribute("server"),
                    port = (int?)e.Attribute("port") ?? 1521,
                    sidOrServiceName = (string)e.Attribute("service"),
                    useSID = (bool?)e.Attribute("useSID") ?? false,
                    userName = (string)e.Attribute("user"),
                    password = (string)e.Attribute("password")
                },
                maintenanceIntervalInDays = (int?)e.Attribute("maintenanceDays") ?? 0,
                maintenanceCheckInMinutes = (int?)e.Attribute("maintenanceCheckMinutes") ?? 720,
                notEncoder = new selmcrmi.NormalOpTimeEncoder((string)e.Attribute("workDays") ?? "1111100",
                    (int?)e.Attribute("workFrom") ?? 8, (int?)e.Attribute("workTo") ?? 18)
            }).ToList();
        }

        /// <summary>
        /// One audit pass over every order, until a stop.
        /// </summary>
        public void Run()
        {
            foreach (ScheduledOrder order in orders)
            {
                if (stopListening)
                {
                    break;
                }
                // Each order gets its own engine, released before the next order starts.
                OracleAuditEngine engine = new OracleAuditEngine(order, this);
                engine.AuditServer();
                engine.UninitEngine();
            }
        }
    }
}
