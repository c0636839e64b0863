using System;
using DLibCommon.Row;

namespace EventsManagerAudit
{
    /// <summary>
    /// The audit trail of what users do, kept in the "audit" table of the main database.
    /// </summary>
    public static class Audit
    {
        public static void LogInfoDB(int operation, string text)
        {
            DRow row = new DRow("audit");
            row.SetValue("time", DateTime.Now);
            row.SetValue("user", Environment.UserName);
            row.SetValue("operation", operation);
            row.SetValue("text", text);
            DLibConnector.DLibAPI.MainDBaseGetTable("audit").Insert(new[] { row });
        }
    }
}
