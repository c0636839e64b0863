using System;
using System.Configuration;
using System.IO;

namespace selmcrmi
{
    /// <summary>
    /// The program's global settings, read from the appSettings of the program's .config file.
    /// </summary>
    public class GlobalConfig
    {
        /// <summary>
        /// The data folder (setting "DataFolder"; a relative path is taken from the program's
        /// folder). The program ships its Data folder beside it.
        /// </summary>
        public string DataFolder
        {
            get
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["DataFolder"] ?? "Data");
            }
        }
    }
}
