using System;
using System.Collections.Generic;
using System.Text;

namespace selmcrmi.DataStructure
{
    /// <summary>
    /// Turns the column names of collected logs into field names of the events table.
    /// </summary>
    public static class FieldMappings
    {
        /// <summary>
        /// Source column names (lower case) that have a field name of their own.
        /// </summary>
        public static readonly Dictionary<string, string> NameMap = new Dictionary<string, string>
        {
            { "os_username", "os user name" },
            { "username", "user name" },
            { "userhost", "user host" },
            { "obj_name", "object name" },
            { "owner", "object owner" },
            { "action_name", "action name" },
            { "returncode", "return code" },
            { "sessionid", "session id" },
            { "entryid", "entry id" },
            { "timestamp", "event timestamp" }
        };

        public static Dictionary<string, string> NameMapper()
        {
            return NameMap;
        }

        /// <summary>
        /// Keeps letters, digits, '_' and spaces; any other character becomes '_'.
        /// </summary>
        public static string SanitizeFieldName(string name)
        {
            StringBuilder sb = new StringBuilder(name.Length);
            foreach (char c in name.Trim())
            {
                sb.Append(Char.IsLetterOrDigit(c) || c == '_' || c == ' ' ? c : '_');
            }
            return sb.ToString();
        }
    }
}
