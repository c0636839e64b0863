namespace EvtMgrs
{
    /// <summary>
    /// The five dashboard cache databases: files in Operational\Dashboard under the data folder,
    /// each with a blank copy that replaces it when it can't be opened.
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// These names are also used as file names for the delete and copy during recovery, so a
        /// rename here changes both.
        /// </summary>
        public const string DashboardCriticalEventsDbName = "cache_critical_events.sdf";
        public const string DashboardLogonsDbName = "cache_logons.sdf";
        public const string DashboardNetFilteringDbName = "cache_netfiltering.sdf";
        public const string DashboardNSMDbName = "cache_nsm.sdf";
        public const string DashboardServicesDbName = "cache_services.sdf";

        /// <summary>
        /// Each blank file must sit next to its live file in the same folder, because recovery
        /// copies it over the live name.
        /// </summary>
        public const string DashboardBlankCriticalEventsDbName = "cache_critical_events_blank.sdf";
        public const string DashboardBlankLogonsDbName = "cache_logons_blank.sdf";
        public const string DashboardBlankNetFilteringDbName = "cache_netfiltering_blank.sdf";
        public const string DashboardBlankNSMDbName = "cache_nsm_blank.sdf";
        public const string DashboardBlankServicesDbName = "cache_services_blank.sdf";

        public static string DataFolder_OperationalDashboard
        {
            // A new GlobalConfig is built on every read, and nothing here keeps the folder. The
            // result is joined with a backslash, so a DataFolder that ends in "\" gives a doubled
            // separator.
            get { return new selmcrmi.GlobalConfig().DataFolder + @"\Operational\Dashboard"; }
        }

        public static string DashboardCacheCriticalEventsConnectionString { get { return ConnectionString(DashboardCriticalEventsDbName); } }
        public static string DashboardCacheLogonsConnectionString { get { return ConnectionString(DashboardLogonsDbName); } }
        public static string DashboardCacheNetFilteringConnectionString { get { return ConnectionString(DashboardNetFilteringDbName); } }
        public static string DashboardCacheNSMConnectionString { get { return ConnectionString(DashboardNSMDbName); } }
        public static string DashboardCacheServicesConnectionString { get { return ConnectionString(DashboardServicesDbName); } }

        private static string ConnectionString(string dbName)
        {
            // For example, cache_logons.sdf gives "Data Source=" + DataFolder +
            // "\Operational\Dashboard\cache_logons.sdf". The path is inserted as is, with no
            // quoting.
            return "Data Source=" + DataFolder_OperationalDashboard + @"\" + dbName;
        }
    }
}
