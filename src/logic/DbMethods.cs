using System;
using System.Data;
using Mono.Data.Sqlite;

namespace time.track.logic
{
    /// <summary>
    /// The database's reads and writes. Each read returns its rows, empty when none match, or null when
    /// the read fails (the failure is logged).
    /// </summary>
    public class DbMethods
    {
        // Absences overlapping the period from @p1 to @p2, with their reason's name.
        private const string AbsencesSql = "SELECT a.*, r.name AS reasonName FROM absences a JOIN reasons r ON r.idReason = a.idReason " +
            "WHERE a.idEmployee = @p0 AND a.startDate < @p2 AND a.endDate > @p1";

        private readonly string connectionString;

        public DbMethods(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public DataTable getEmployee(string idEmployee, bool option)
        {
            return Query("SELECT e.number, e.name, d.name AS department FROM employees e LEFT JOIN departments d ON d.idDepartment = e.idDepartment " +
                "WHERE e.idEmployee = @p0", idEmployee);
        }

        /// <summary>
        /// The employee's work-resume days from startDate to endDate. filter and options are not used here.
        /// </summary>
        public DataTable GetWorkResume(DateTime startDate, DateTime endDate, string idEmployee, string filter, params bool[] options)
        {
            return Query("SELECT * FROM workResume WHERE idEmployee = @p0 AND date BETWEEN @p1 AND @p2 ORDER BY date", idEmployee, startDate, endDate);
        }

        public DataTable GetSchedule(string idSchedule)
        {
            return Query("SELECT * FROM schedules WHERE idSchedule = @p0", idSchedule);
        }

        /// <summary>
        /// The employee's absences overlapping startDate to endDate. date, isIsento and options are not used here.
        /// </summary>
        public DataTable GetEmployeeAbsencesFromDate(string idEmployee, DateTime startDate, DateTime endDate, DateTime date, bool isIsento, params bool[] options)
        {
            return GetEmployeeDatePeriodAbsences(idEmployee, startDate, endDate);
        }

        public DataTable getEmployeeVacations(string idEmployee, bool option)
        {
            return Query("SELECT startDate, endDate FROM vacations WHERE idEmployee = @p0", idEmployee);
        }

        public DataTable GetEmployeeDatePeriodAbsences(string idEmployee, DateTime startDate, DateTime endDate)
        {
            return Query(AbsencesSql + " ORDER BY a.startDate", idEmployee, startDate, endDate);
        }

        public DataTable GetEmployeeDatePeriodAbsencesByReason(string idEmployee, DateTime startDate, DateTime endDate, string idReason)
        {
            return Query(AbsencesSql + " AND a.idReason = @p3 ORDER BY a.startDate", idEmployee, startDate, endDate, idReason);
        }

        /// <summary>
        /// Runs a query whose values are the parameters @p0, @p1, ... in order.
        /// </summary>
        public DataTable Query(string sql, params object[] values)
        {
            try
            {
                using (SqliteConnection connection = new SqliteConnection(connectionString))
                using (SqliteDataAdapter adapter = new SqliteDataAdapter(Command(connection, sql, values)))
                {
                    DataTable table = new DataTable();
                    adapter.Fill(table);
                    return table;
                }
            }
            catch (Exception ex)
            {
                time.track.utils.Shared.Log.Error(sql, ex);
                return null;
            }
        }

        public void Execute(string sql, params object[] values)
        {
            using (SqliteConnection connection = new SqliteConnection(connectionString))
            {
                connection.Open();
                Command(connection, sql, values).ExecuteNonQuery();
            }
        }

        private static SqliteCommand Command(SqliteConnection connection, string sql, object[] values)
        {
            SqliteCommand command = new SqliteCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return command;
        }
    }
}
