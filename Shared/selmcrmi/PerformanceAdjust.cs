using System;
using System.Configuration;
using System.Threading;

namespace selmcrmi.Performance
{
    /// <summary>
    /// Slows background work down so it leaves the machine room: each call sleeps the number of
    /// milliseconds set by "PerformanceDelay", read once (0, the default, does not sleep).
    /// </summary>
    public static class PerformanceAdjust
    {
        private static readonly int DelayMilliseconds = ReadDelay();

        private static int ReadDelay()
        {
            int delay;
            return Int32.TryParse(ConfigurationManager.AppSettings["PerformanceDelay"], out delay) ? delay : 0;
        }

        public static void DelayByFactor(int factor)
        {
            if (DelayMilliseconds > 0)
            {
                Thread.Sleep(DelayMilliseconds * factor);
            }
        }

        public static void Delay()
        {
            if (DelayMilliseconds > 0)
            {
                Thread.Sleep(DelayMilliseconds);
            }
        }
    }
}
