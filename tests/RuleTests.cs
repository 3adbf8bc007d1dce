/*
 * Checks figures of the monthly report by seeding the database through Site's helpers and reading
 * cells from one employee's row. All tests in the "site" collection share one running site and one
 * database, so each test creates its own employee with a distinct id and number. Report signs in
 * again, posts March 2025 with only that employee ticked and splits the row's cells.
 */
using Xunit;

/// <summary>The rules that the report's figures rest on, each on an employee of its own in March 2025.</summary>
[Collection("site")]
public class RuleTests
{
    /// <summary>
    /// These index Browser.Row's cells, where index 0 holds the employee id.
    /// </summary>
    private const int MinWorkHours = 4, WorkHours = 5, Unjustified = 6, Justified = 7, Holidays = 9, Justification = 10;
    private const string Fault = "r0000000-0000-0000-0000-000000000001";
    private readonly Site site;

    public RuleTests(Site site)
    {
        this.site = site;
    }

    private string[] Report(string idEmployee)
    {
        return new Browser(site).SignIn("tester", "EN").Report("2025-03-01", "2025-03-31", idEmployee).Row(idEmployee);
    }

    [Fact]
    public void FaultDayAbsencesAreCountedByReasonInTheScheduleWindow()
    {
        site.Employee("f1", 3001);
        // No schedule: the 2nd 23:59:59 to the 4th 00:00.
        site.Day("f1", "2025-03-03", 1, "00:00", fault: true);
        // This absence falls inside the window and counts. Reasons are counted per absence, not
        // per hour, so this 9h absence and the 2h one on the 20th give Doctor (2).
        site.Absence("f1", "Doctor", "2025-03-03 09:00:00", "2025-03-03 18:00:00", 9);
        // This starts exactly at the window's end, so it is left out, as is every Outside row.
        site.Absence("f1", "Outside", "2025-03-04 00:00:00", "2025-03-04 08:00:00", 8);
        site.Absence("f1", "Outside", "2025-03-02 20:00:00", "2025-03-02 23:59:59", 4);
        // Hours, changing day at 06:00: the 12th 05:59:59 to the 13th 06:00.
        site.Day("f1", "2025-03-12", 2, "00:00", fault: true);
        // This falls inside the window and counts once, though it is 0 hours and 30 minutes.
        site.Absence("f1", "Training", "2025-03-13 05:00:00", "2025-03-13 05:30:00", 0, 30);
        site.Absence("f1", "Outside", "2025-03-12 04:00:00", "2025-03-12 05:00:00", 1);
        // Exempt, changing day at 04:00 and starting the day before: the 20th 03:59:59 to the 21st 04:00.
        site.Day("f1", "2025-03-21", 3, "00:00", fault: true);
        site.Absence("f1", "Doctor", "2025-03-20 10:00:00", "2025-03-20 12:00:00", 2);
        // This comes after the 04:00 end on the 21st, so it is left out.
        site.Absence("f1", "Outside", "2025-03-21 09:00:00", "2025-03-21 10:00:00", 1);

        Assert.Equal(" Doctor (2); Training (1);", Report("f1")[Justification]);
    }

    [Fact]
    public void WeeklyExemptMinimumIsSpreadOverTheWeeksDays()
    {
        site.Employee("x1", 3101);
        foreach (string date in new[] { "2025-03-10", "2025-03-11", "2025-03-12", "2025-03-13" })
        {
            // Four 8h days give 32h against the week's 40h minimum, leaving 8h unjustified.
            site.Day("x1", date, 4, "08:00");
        }

        string[] row = Report("x1");

        Assert.Equal("40h 0min", row[MinWorkHours]);
        Assert.Equal("8h 0min", row[Unjustified]);
    }

    [Fact]
    public void HiddenExtraHoursCountOnlyOnUnscheduledAndHolidayDays()
    {
        site.Employee("h1", 3201);
        site.Day("h1", "2025-03-03", 2, "08:00", "01:00");
        site.Day("h1", "2025-03-04", 1, "08:00", "01:00");
        site.Day("h1", "2025-03-05", 2, "08:00", "01:00", holiday: true);
        // The setting is site-wide, so finally resets it for later tests.
        site.Sql("UPDATE parameters SET value = 1 WHERE name = 'HiddeExtraHours'");
        try
        {
            // 26h is three 8h days plus the 1h extra of the 4th (schedule 1) and the 1h extra of
            // the 5th (holiday); the 3rd's extra is hidden.
            Assert.Equal("26h 0min", Report("h1")[WorkHours]);
        }
        finally
        {
            site.Sql("UPDATE parameters SET value = 0 WHERE name = 'HiddeExtraHours'");
        }
    }

    [Fact]
    public void ShortfallCoveredByAJustifiedAbsenceIsNotUnjustified()
    {
        site.Employee("j1", 3301);
        site.Day("j1", "2025-03-03", 2, "06:00");
        site.Absence("j1", "Doctor", "2025-03-03 14:00:00", "2025-03-03 16:00:00", 2);
        site.Day("j1", "2025-03-04", 2, "07:00");
        site.Day("j1", "2025-03-05", 2, "00:00", fault: true);
        site.Absence("j1", Fault, "2025-03-05 09:00:00", "2025-03-05 12:00:00", 3);

        string[] row = Report("j1");

        // The 3rd's 2h shortfall is covered by the 2h Doctor absence. The 4h unjustified is the
        // 4th's 1h shortfall plus the 3h Fault absence on the 5th.
        Assert.Equal("2h 0min", row[Justified]);
        Assert.Equal("4h 0min", row[Unjustified]);
        Assert.Equal(" Falta (1);", row[Justification]);
    }

    [Fact]
    public void VacationPeriodsAreClippedToTheRangeAndARowThatFailsAddsNoneToTheTotal()
    {
        site.Employee("v1", 3401);
        site.Sql("INSERT INTO vacations VALUES ('v1', '2025-02-25 00:00:00', '2025-03-05 23:59:59'), ('v1', '2025-03-28 00:00:00', '2025-04-04 23:59:59')," +
            "('v1', '2025-02-10 00:00:00', '2025-02-12 23:59:59'), ('v1', '2025-04-07 00:00:00', '2025-04-09 23:59:59')");
        // v2's fault day is on a schedule without its hours, so v2's row fails.
        site.Employee("v2", 3402);
        site.Sql("INSERT INTO vacations VALUES ('v2', '2025-03-17 00:00:00', '2025-03-19 23:59:59'); INSERT INTO schedules (idSchedule, name, isento) VALUES (5, 'Shift', 0)");
        site.Day("v2", "2025-03-03", 5, "00:00", fault: true);

        Browser page = new Browser(site).SignIn("tester", "EN").Report("2025-03-01", "2025-03-31", "v1", "v2");

        // Only Mondays to Fridays of the clipped periods count: 1st to 5th March gives 3 and 28th
        // to 31st gives 2. The February and April rows add none, and v2's days add nothing to the
        // total.
        Assert.Equal("5 days", page.Row("v1")[Holidays]);
        Assert.Equal("5 days", page.Value("TotalHolidays"));
    }
}
