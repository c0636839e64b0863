using System;
using System.Collections.Generic;
using selmcrmi.FilteringConfig;

namespace selmcrmi.Reporting
{
    public enum RecurrancePatternType
    {
        rptNone = 0,
        rptDaily,
        rptWeekly,
        rptMonthly
    }

    /// <summary>
    /// When a report (or every report of a folder) is generated, and who gets it by e-mail.
    /// </summary>
    [Serializable]
    public class ScheduleInfo
    {
        public RecurrancePatternType RPatternType = RecurrancePatternType.rptNone;
        /// <summary>
        /// The time of day the schedule runs at.
        /// </summary>
        public DateTime StartTime = DateTime.Today.AddHours(8);
        public List<DayOfWeek> WeekDays = new List<DayOfWeek>();
        public int DayOfMonth = 1;
        /// <summary>
        /// The schedule is the parent folder's.
        /// </summary>
        public bool IsInherited;
        public bool SendByEmail;
        public List<int> EmailUsers = new List<int>();
        public List<int> EmailGroups = new List<int>();
    }

    /// <summary>
    /// A folder or report of the report tree.
    /// </summary>
    [Serializable]
    public class ReportHeader
    {
        public ReportHeaderItemType ItemType;
        public string Name = String.Empty;
        public string Description = String.Empty;
        public int? ParentItemID;
        public ScheduleInfo ScheduleInfo = new ScheduleInfo();
        /// <summary>
        /// The schedule in force (the parent's where it is inherited); null where none is stored.
        /// </summary>
        public ScheduleInfo RealScheduleInfo;
        public List<Filtering.FilterLine> Restrictions = new List<Filtering.FilterLine>();
        public List<ReportColumn> Columns = new List<ReportColumn>();
        public string SortColumn;
        public bool IsSortAscending = true;
        /// <summary>
        /// The layout file; null for the default layout.
        /// </summary>
        public string TemplatePath;
        /// <summary>
        /// The folder generated reports go to; null for the default folder.
        /// </summary>
        public string TargetPath;
        public ReportChart ChartInfo;
        public ReportGenerate GenerateInfo;
        public bool IsSplitted;
        public bool IsLimited;
        public int MaxRecordsPerPage;
        public int MaxRecordsPerSplit;
        public int MaxRecordsPerReport;

        public ReportHeader(ReportHeaderItemType itemType)
        {
            ItemType = itemType;
        }
    }
}
