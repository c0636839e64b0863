using System;

namespace selmcrmi
{
    /// <summary>
    /// The normal operation (work) hours of a week: [day, hour] is true when that hour of that
    /// day is a work hour. Days count from Monday (0) to Sunday (6).
    /// </summary>
    public class NormalOpTimeEncoder
    {
        private readonly bool[,] hours = new bool[7, 24];

        /// <param name="workDays">Seven characters, Monday first; '1' marks a work day.</param>
        /// <param name="fromHour">The first work hour of a work day.</param>
        /// <param name="toHour">The hour at which work ends (not itself a work hour).</param>
        public NormalOpTimeEncoder(string workDays, int fromHour, int toHour)
        {
            for (int day = 0; day < 7 && day < workDays.Length; day++)
            {
                for (int hour = fromHour; hour < toHour && hour < 24; hour++)
                {
                    hours[day, hour] = workDays[day] == '1';
                }
            }
        }

        public bool this[int day, int hour]
        {
            get { return hours[day, hour]; }
        }
    }
}
