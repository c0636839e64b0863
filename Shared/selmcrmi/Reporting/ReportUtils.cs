using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace selmcrmi.Reporting
{
    public static class ReportsConstants
    {
        /// <summary>
        /// The default report layout, shipped in the data folder.
        /// </summary>
        public static readonly string REPORT_DEFAULT_LAYOUT_PATH = Path.Combine(new GlobalConfig().DataFolder, "Reporting", "Templates", "default.html");

        public const int MIN_VALUE_RECORDS_PER_PAGE = 10;
        public const int MAX_VALUE_RECORDS_PER_PAGE = 10000;
        public const int DEFAULT_VALUE_RECORDS_PER_PAGE = 100;
        public const int MIN_VALUE_RECORDS_PER_REPORT = 1;
        public const int MAX_VALUE_RECORDS_PER_REPORT = 1000000;
        public const int DEFAULT_VALUE_RECORDS_PER_REPORT = 10000;
        public const int MIN_VALUE_RECORDS_PER_SPLIT = 100;
        public const int MAX_VALUE_RECORDS_PER_SPLIT = 1000000;
        public const int DEFAULT_VALUE_RECORDS_PER_SPLIT = 5000;
    }

    public static class ReportUtils
    {
        public static byte[] BinarySerialize(object value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, value);
                return stream.ToArray();
            }
        }

        public static T BinaryDeserializer<T>(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
            {
                return (T)new BinaryFormatter().Deserialize(stream);
            }
        }

        /// <summary>
        /// The folder generated reports go to unless a report names another: Reports in the data
        /// folder.
        /// </summary>
        public static string GetDefaultReportContainerPath(ReportHeader report, ReportHeader parentFolder)
        {
            return Path.Combine(new GlobalConfig().DataFolder, "Reports");
        }
    }

    /// <summary>
    /// The report columns copied in a report dialog, for pasting in this or another one.
    /// </summary>
    public static class Utils
    {
        public static List<ReportColumn> CopiedColumns;
    }

    /// <summary>
    /// Columns whose values are shown through a table of display values.
    /// </summary>
    public static class FilteringConfig
    {
        public static readonly Dictionary<string, Dictionary<string, string>> DisplayValues = new Dictionary<string, Dictionary<string, string>>
        {
            { "importance", new Dictionary<string, string> { { "0", "Low" }, { "1", "Medium" }, { "2", "High" }, { "3", "Critical" } } },
            { "in work hours", new Dictionary<string, string> { { "0", "No" }, { "1", "Yes" } } }
        };
    }
}
