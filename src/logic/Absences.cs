using System;

namespace time.track.logic
{
    public class Absences
    {
        public Absences(Logic logic)
        {
        }

        public Absences(Logic logic, DateTime startDate, DateTime endDate, string idReason, int days, int hours, int minutes)
        {
            StartDate = startDate;
            TimeAbsence = new TimeSpan(days, hours, minutes, 0);
        }

        public DateTime StartDate { get; private set; }

        public TimeSpan TimeAbsence { get; private set; }

        /// <summary>
        /// The working days (Monday to Friday) from startDate to endDate, counted day by day: none when
        /// endDate is before startDate.
        /// </summary>
        public int CalculateNumbDays(string idEmployee, DateTime startDate, DateTime endDate)
        {
            int days = 0;
            for (DateTime day = startDate.Date; day <= endDate.Date; day = day.AddDays(1))
            {
                if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday)
                {
                    days++;
                }
            }
            return days;
        }
    }
}
