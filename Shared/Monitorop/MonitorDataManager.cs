using System.Collections.Generic;

namespace Monitorop
{
    /// <summary>
    /// Keeps the notifications and statistics sent to the monitor, and logs each one.
    /// </summary>
    public static class MonitorDataManager
    {
        private static readonly List<object> notifications = new List<object>();

        public static void AddNotificationObject(object notification)
        {
            lock (notifications)
            {
                notifications.Add(notification);
            }
            LANDETROLog.LogInfo("Monitor notification: {0}", notification);
        }

        /// <summary>
        /// The notifications kept so far, oldest first.
        /// </summary>
        public static List<object> GetNotificationObjects()
        {
            lock (notifications)
            {
                return new List<object>(notifications);
            }
        }
    }
}
