/*
 * Fills a report from totals the caller has already computed: the constructor keeps nothing from
 * its logic, and addData sets the rows as the data source and each total, the title, the brand and
 * the period as named values.
 */
using System;
using System.Data;
using DevExpress.XtraReports.UI;
using time.track.logic;

namespace time.track
{
    /// <summary>
    /// The monthly summary report: one row per employee as the page built it, the period and the totals.
    /// </summary>
    public class RelEmplMonthWorkResume : XtraReport
    {
        public RelEmplMonthWorkResume(Logic logic)
        {
        }

        public void addData(DataTable rows, DateTime startDate, DateTime endDate, string totalVacations, string totalMinWorkHours,
            string totalWorkHours, string totalUnjustified, string totalJustified, string title, BrandConfig brandConfig)
        {
            DataSource = rows;
            Parameters["Title"] = title;
            Parameters["Brand"] = brandConfig.Name;
            // The {0:d} short-date pattern follows the thread's CurrentCulture, not the UI culture
            // that setLanguageFromSelect sets; in the invariant culture March 2025 gives
            // "03/01/2025 - 03/31/2025".
            Parameters["Period"] = string.Format("{0:d} - {1:d}", startDate, endDate);
            Parameters["TotalMinWorkHours"] = totalMinWorkHours;
            Parameters["TotalWorkHours"] = totalWorkHours;
            Parameters["TotalUnjustifiedAbsences"] = totalUnjustified;
            Parameters["TotalJustifiedAbsences"] = totalJustified;
            // The value passed as totalVacations is shown under the name TotalHolidays.
            Parameters["TotalHolidays"] = totalVacations;
        }
    }
}
