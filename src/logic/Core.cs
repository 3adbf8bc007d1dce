using System;
using System.Data;

namespace time.track.logic
{
    public class Core
    {
        private readonly DbMethods dbMethods;

        public Core(DbMethods dbMethods)
        {
            this.dbMethods = dbMethods;
        }

        /// <summary>
        /// Writes an audit row with the action described in the four languages.
        /// </summary>
        public void addSystemAudit(string idType, string portugues, string english, string french, string spanish, string idUser, string application)
        {
            dbMethods.Execute("INSERT INTO systemAudit (idType, pt, en, fr, es, idUser, application, date) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                idType, portugues, english, french, spanish, idUser, application, DateTime.Now);
        }

        /// <summary>
        /// Whether the work-resume day is a holiday, as the work resume marks it.
        /// </summary>
        public bool GetHolidayFromWorkResume(DataRow row, DateTime date, string idEmployee)
        {
            return Convert.ToBoolean(row["isHoliday"]);
        }
    }
}
