using System.Collections.Generic;
using System.Linq;
using DLibCommon.Row;

namespace Logic
{
    /// <summary>
    /// Takes collected rows into the program: each row is stored in its table of the main
    /// database.
    /// </summary>
    public static class LogicProcessor
    {
        public static void ProcessEventsSync(List<DRow> rows)
        {
            foreach (IGrouping<string, DRow> table in rows.GroupBy(r => r.TableName))
            {
                DLibConnector.DLibAPI.MainDBaseGetTable(table.Key).Insert(table);
                LANDETROLog.LogInfo("Logic stored {0} rows in {1}", table.Count(), table.Key);
            }
        }
    }
}
