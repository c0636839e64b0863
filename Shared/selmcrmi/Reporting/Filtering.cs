/*
 * Plain serializable holders for a named filter, its field, operator and value lines, and the
 * columns of an event view. They carry data only and check nothing themselves.
 */
using System;
using System.Collections.Generic;

namespace selmcrmi.FilteringConfig
{
    /// <summary>
    /// Event filters and the lines they are made of.
    /// </summary>
    public static class Filtering
    {
        [Serializable]
        public class FilterLine
        {
            public string Field;
            public string Operator;
            public string Value;

            /// <summary>
            /// MemberwiseClone gives a shallow copy. All three fields are strings, so assigning a
            /// field of the copy leaves the original unchanged.
            /// </summary>
            public FilterLine Clone()
            {
                return (FilterLine)MemberwiseClone();
            }

            public override string ToString()
            {
                return Field + " " + Operator + " " + Value;
            }
        }

        [Serializable]
        public class Filter
        {
            public string Name;
            public List<FilterLine> Lines = new List<FilterLine>();
        }
    }

    /// <summary>
    /// The columns of a view of events.
    /// </summary>
    public class ColumnsMap
    {
        public class Column
        {
            public string Name;
            public string DisplayName;
            public bool Visible;
        }

        public List<Column> Columns = new List<Column>();
    }
}
