namespace time.track.utils
{
    public static class Utils
    {
        /// <summary>
        /// The time as "Nh Mmin", with the days folded into the hours: 1 day 2h 5min is "26h 5min".
        /// </summary>
        public static string BuildTotalAbsenceTime(int days, int hours, int minutes, bool inHours)
        {
            return (days * 24 + hours) + "h " + minutes + "min";
        }
    }
}
