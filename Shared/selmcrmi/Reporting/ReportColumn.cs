using System;
using System.Collections.Generic;
using System.Linq;

namespace selmcrmi.Reporting
{
    /// <summary>
    /// How a column definition names its value: a fixed column of the events table, a flat
    /// column of it, or a user-defined fixed text.
    /// </summary>
    public enum NameMapPingType
    {
        ntpFixed,
        ntpFlat,
        ntpUds
    }

    [Serializable]
    public class ColumnDefinition
    {
        /// <summary>
        /// The events column, or the text of a user-defined value.
        /// </summary>
        public string Name;
        public NameMapPingType NameType;

        public ColumnDefinition(string name, NameMapPingType nameType)
        {
            Name = name;
            NameType = nameType;
        }
    }

    /// <summary>
    /// A column of a report: its name and the definitions its value is made of.
    /// </summary>
    [Serializable]
    public class ReportColumn
    {
        public string Name;
        public bool IsVisible;
        public bool IsGroup;
        public List<ColumnDefinition> Definitions = new List<ColumnDefinition>();

        public ReportColumn()
        {
        }

        /// <param name="name">The events column the value comes from.</param>
        /// <param name="displayName">The column's name in the report.</param>
        public ReportColumn(string name, string displayName, NameMapPingType nameType, bool isVisible)
        {
            Name = displayName;
            IsVisible = isVisible;
            Definitions.Add(new ColumnDefinition(name, nameType));
        }

        /// <summary>
        /// A column that shows one events column as it is.
        /// </summary>
        public bool IsSimpleColumn()
        {
            return Definitions.Count == 1 && Definitions[0].NameType != NameMapPingType.ntpUds;
        }

        /// <summary>
        /// The definitions as text, such as: date + " " + time.
        /// </summary>
        public string GetDefinitions()
        {
            return String.Join(" + ", Definitions.Select(d => d.NameType == NameMapPingType.ntpUds ? "\"" + d.Name + "\"" : d.Name));
        }

        public ReportColumn Copy()
        {
            return ReportUtils.BinaryDeserializer<ReportColumn>(ReportUtils.BinarySerialize(this));
        }
    }
}
