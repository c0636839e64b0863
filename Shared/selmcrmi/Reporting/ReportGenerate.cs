using System;

namespace selmcrmi.Reporting
{
    public enum DateRangePatternType
    {
        drptForAllTime,
        drptToday,
        drptYesterday,
        drptLastDays,
        drptCustom
    }

    /// <summary>
    /// The time range of the events a report is generated from.
    /// </summary>
    [Serializable]
    public class ReportGenerate
    {
        public DateRangePatternType PatternType;
        public int LastDays = 7;
        public DateTime DateFrom = DateTime.Today.AddDays(-7);
        public DateTime DateTo = DateTime.Today;

        public ReportGenerate(DateRangePatternType patternType)
        {
            PatternType = patternType;
        }
    }
}
