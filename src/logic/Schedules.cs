using System;
using System.Data;

namespace time.track.logic
{
    /// <summary>
    /// The schedule of an employee's work-resume day.
    /// </summary>
    public class Schedules
    {
        public Schedules(Logic logic, string idEmployee, DateTime date)
        {
            DataTable schedule = logic.DbMethods.Query("SELECT s.isWeekIsento, s.minWeekWorkHours FROM workResume w JOIN schedules s ON s.idSchedule = w.idSchedule " +
                "WHERE w.idEmployee = @p0 AND date(w.date) = date(@p1)", idEmployee, date);
            if (schedule != null && schedule.Rows.Count > 0 && Convert.ToBoolean(schedule.Rows[0]["isWeekIsento"]))
            {
                IsWeekIsento = true;
                MinWeekWorkHours = Convert.ToDateTime(schedule.Rows[0]["minWeekWorkHours"]);
            }
        }

        /// <summary>Whether the schedule sets a minimum for the week instead of for each day.</summary>
        public bool IsWeekIsento { get; private set; }

        /// <summary>The weekly minimum, a duration packed into a date-time whose day counts whole days.</summary>
        public DateTime MinWeekWorkHours { get; private set; }
    }
}
