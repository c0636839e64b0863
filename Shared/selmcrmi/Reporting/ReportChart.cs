/*
 * Defines a report's chart choices as enums whose Description attributes are the names shown to
 * the user, and converts between those names and the values in both directions. EnumExtension
 * reads the attribute by reflection. ChartHelper builds the name lists from it and looks names
 * back up through it. ReportChart holds the chosen position, type, X axis column, table layout and
 * list function.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace selmcrmi.Reporting
{
    public enum ChartPosition
    {
        [Description("Top")] cpsTop,
        [Description("Bottom")] cpsBottom
    }

    public enum ChartType
    {
        [Description("Pie")] ctyPie,
        [Description("Bar")] ctyBar,
        [Description("Time line")] ctyTimeLine,
        [Description("List")] ctyList
    }

    /// <summary>
    /// What a list chart shows of the Y axis column at each point.
    /// </summary>
    public enum PitFunction
    {
        [Description("Count")] pfCount,
        [Description("Distinct count")] pfDistinctCount,
        [Description("First")] pfFirst,
        [Description("Last")] pfLast
    }

    public static class EnumExtension
    {
        /// <summary>
        /// The value's Description, or its name where it has none.
        /// </summary>
        public static string GetDisplayValue(this Enum value)
        {
            // Reflects on the enum field that has the value's name. FirstOrDefault yields null
            // when that field has no DescriptionAttribute, and the next line then falls back to
            // the member name.
            DescriptionAttribute description = (DescriptionAttribute)value.GetType().GetField(value.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault();
            return description != null ? description.Description : value.ToString();
        }
    }

    /// <summary>
    /// The display names of the chart choices and back.
    /// </summary>
    public static class ChartHelper
    {
        public static List<string> GetChartPositionNames() { return Names<ChartPosition>(); }
        public static List<string> GetChartTypeNames() { return Names<ChartType>(); }
        public static List<string> GetPitFunctionNames() { return Names<PitFunction>(); }
        public static ChartPosition GetChartPositionFromName(string name) { return FromName<ChartPosition>(name); }
        public static ChartType GetChartTypeFromName(string name) { return FromName<ChartType>(name); }
        public static PitFunction GetPitFunctionPositionFromName(string name) { return FromName<PitFunction>(name); }

        private static List<string> Names<T>()
        {
            // Enum.GetValues orders values by their underlying number, so these lists follow
            // declaration order: for ChartPosition, "Top" then "Bottom".
            return Enum.GetValues(typeof(T)).Cast<Enum>().Select(v => v.GetDisplayValue()).ToList();
        }

        private static T FromName<T>(string name)
        {
            // Matches the display text, not the member name. "Time line" gives ctyTimeLine, but
            // "ctyTimeLine" matches nothing, and First then throws InvalidOperationException.
            return Enum.GetValues(typeof(T)).Cast<T>().First(v => ((Enum)(object)v).GetDisplayValue() == name);
        }
    }

    /// <summary>
    /// What the table under a chart shows.
    /// </summary>
    public static class TableLayoutItems
    {
        public const string TableChartData = "Chart data";
        public const string TableQueryData = "Query data";
    }

    [Serializable]
    public class ReportChart
    {
        public ChartPosition Position;
        public ChartType GraphicType;
        public ReportColumn XAxis;
        public string TableLayout;
        public bool IsTop10;
        public PitFunction PitFunction;

        /// <summary>
        /// Only position, type and axis are set here. TableLayout stays null, IsTop10 stays false
        /// and PitFunction stays pfCount until assigned.
        /// </summary>
        public ReportChart(ChartPosition position, ChartType graphicType, ReportColumn xAxis)
        {
            Position = position;
            GraphicType = graphicType;
            XAxis = xAxis;
        }
    }
}
