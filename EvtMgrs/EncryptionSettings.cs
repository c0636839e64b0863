using System;
using System.Configuration;

namespace EvtMgrs
{
    /// <summary>
    /// Data protection settings (appSettings of the program's .config file).
    /// </summary>
    public static class EncryptionSettings
    {
        /// <summary>
        /// Setting "AnonymizeData": personal data is anonymized, so none of it is cached.
        /// </summary>
        public static bool AnonymizeData
        {
            get { return String.Equals(ConfigurationManager.AppSettings["AnonymizeData"], "true", StringComparison.OrdinalIgnoreCase); }
        }
    }
}
