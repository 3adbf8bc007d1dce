/*
 * Drives RelativesMapsMonthWorkResume.aspx through a Browser against the Site fixture, then checks
 * the HTML that comes back and the rows left in the database. The "site" collection shares one
 * Site, so rows added by one test stay for the others. Tests that count audit or page-log rows
 * therefore read the count before acting and compare it afterwards. The demo test turns its switch
 * back off in finally, so the other tests run out of demo mode.
 */
using System;
using Xunit;

/// <summary>The page's jobs, driven over HTTP as a user drives them.</summary>
[Collection("site")]
public class PageTests
{
    private const string Page = "RelativesMapsMonthWorkResume.aspx";
    private readonly Site site;
    /// <summary>
    /// The first day of the current month; its last day is first.AddMonths(1).AddDays(-1), so
    /// February 2024 ends on 2024-02-29.
    /// </summary>
    private readonly DateTime first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

    public PageTests(Site site)
    {
        this.site = site;
    }

    [Fact]
    public void FirstVisitShowsTheExpandedTreeInTheLanguageWithTheCurrentMonthAndAudits()
    {
        // Counted before signing in, because earlier tests may already have written the same audit
        // text.
        string audits = site.Sql("SELECT COUNT(*) FROM systemAudit WHERE fr = 'A consulté la page Rapport de synthèse mensuelle.'");
        string views = site.Sql("SELECT COUNT(*) FROM pageLog WHERE username = 'manager'");

        Browser page = new Browser(site).SignIn("manager", "FR");

        Assert.Contains("Employés:", page.Page);
        // The node text is the employee's number and name, joined by a space in
        // dtDepartmentsEmployeesTree's query.
        Assert.Contains("value=\"e3\" /> 1002 Carla Matos", page.Page);
        // The stub tree list writes "<ul hidden>" for child levels only when ExpandAll's flag is
        // missing.
        Assert.DoesNotContain("<ul hidden>", page.Page);
        Assert.Contains("value=\"" + first.ToString("yyyy-MM-dd") + "\" ", page.Page);
        Assert.Contains("value=\"" + first.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd") + "\" ", page.Page);
        Assert.Equal(int.Parse(audits) + 1, int.Parse(site.Sql("SELECT COUNT(*) FROM systemAudit WHERE fr = 'A consulté la page Rapport de synthèse mensuelle.'")));
        Assert.Equal(int.Parse(views) + 1, int.Parse(site.Sql("SELECT COUNT(*) FROM pageLog WHERE username = 'manager'")));
    }

    [Fact]
    public void WithoutSessionTheUserSignsInAndComesBack()
    {
        Browser page = new Browser(site).Get(Page);
        // RedirectToLoginN URL-encodes the return address, so "/" arrives as "%2f".
        Assert.Equal("/Login.aspx?msg=SessionExpired&ReturnUrl=%2f" + Page, page.Address);
        Assert.Contains("Your session has expired.", page.Page);

        page.Post("txtUser", "nobody", "ddlLanguage", "EN", "btnSignIn", "Sign in");
        Assert.Contains("Unknown user.", page.Page);

        // A known user lands back on the ReturnUrl page, which now shows its text in the chosen
        // Spanish.
        page.Post("txtUser", "manager", "ddlLanguage", "ES", "btnSignIn", "Sign in");
        Assert.Equal("/" + Page, page.Address);
        Assert.Contains("Empleados:", page.Page);
    }

    [Fact]
    public void UserWithoutTheFunctionIsWarnedAndSentHome()
    {
        Browser page = new Browser(site).SignIn("clerk", "EN");

        // The alert's text is "type: message", and the url argument adds the jump to HomeUrl.
        Assert.Contains("alert(\"Warning: You are not allowed to access this page.\");window.location.href = \"/Login.aspx\";", page.Page);
        // A posted report request gets no report rows either.
        Assert.DoesNotContain("report-rows", page.Report("2025-03-01", "2025-03-31", "e3").Page);
    }

    [Fact]
    public void SeeReportShowsTheSelectedEmployeesThatTheUserMaySeeWithTotals()
    {
        site.Employee("r1", 2001);
        site.Employee("r2", 2002);
        site.Day("r1", "2025-03-03", 2, "07:45");
        site.Day("r2", "2025-03-03", 2, "07:45");
        // A zero-valued row on Saturday 2025-03-08 for r1, beside the weekday rows that Day adds.
        site.Sql("INSERT INTO workResume VALUES ('r1', '2025-03-08 00:00:00', 2, '1900-01-01 00:00:00', '1900-01-01 00:00:00', '1900-01-01 00:00:00', 0, 0, 0, 0, 0)");

        // e1 is ticked as well, yet only r1 and r2 come out as rows.
        Browser page = new Browser(site).SignIn("tester", "EN").Report("2025-03-01", "2025-03-31", "dt", "r1", "r2", "e1");

        Assert.Equal(2, page.Rows);
        Assert.Equal(new[] { "r1", "2001", "Employee 2001", "Tests", "8h 0min", "7h 45min", "0h 15min", "0h 0min", "1 dia(s)", "0 days", "", "", "2" }, page.Row("r1"));
        // Each of the two employees adds 8h 0min: 2 × 8h = 16h 0min; likewise 2 × 7h 45min = 15h
        // 30min and 2 × 15min = 0h 30min.
        Assert.Equal("16h 0min", page.Value("TotalMinWorkHours"));
        Assert.Equal("15h 30min", page.Value("TotalWorkHours"));
        Assert.Equal("0h 30min", page.Value("TotalUnjustifiedAbsences"));
        // The audit text lists the employee numbers, not their ids, followed by the period.
        Assert.Equal("Consulted the report Monthly summary report of the employees 2001, 2002 from 2025-03-01 to 2025-03-31.",
            site.Sql("SELECT en FROM systemAudit ORDER BY rowid DESC LIMIT 1"));
    }

    [Fact]
    public void SeeReportRefusesABadRangeAnEmptySelectionAndReportsNoData()
    {
        string start = first.ToString("yyyy-MM-dd");
        Browser page = new Browser(site).SignIn("tester", "EN");

        // An end one day before the start is refused.
        Assert.Contains("Error: The start date may not exceed the end date.", page.Report(start, first.AddDays(-1).ToString("yyyy-MM-dd"), "dt").Page);
        // With nothing ticked the page asks for an employee, even though the range is valid.
        Assert.Contains("Error: You must select at least one employee.", page.Report(start, start).Page);
        Assert.Contains("Info: There are no data to generate the report.", page.Report(start, start, "dt").Page);
        // Page holds the last response, the no-data one, which has no report table.
        Assert.DoesNotContain("report-rows", page.Page);
    }

    [Fact]
    public void DemoModeShowsTheSampleRowsAndTotals()
    {
        // Turned on for this test only; finally restores 0 even when an assertion fails.
        site.Sql("UPDATE parameters SET value = 1 WHERE name = 'PortalUseDemo'");
        try
        {
            Browser page = new Browser(site).SignIn("tester", "EN").Report("2025-03-01", "2025-03-31");

            Assert.Contains("Info: The portal is in demo mode", page.Page);
            // Cell 2 of a row is the employee's name.
            Assert.Equal("Paulo Sousa", page.Row("4df8fc8c-585c-44bd-a972-e556c728e050")[2]);
            Assert.Equal(new[] { "520h 0min", "343h 54min", "13h 4min", "152h 0min", "2 days" }, new[] { page.Value("TotalMinWorkHours"),
                page.Value("TotalWorkHours"), page.Value("TotalUnjustifiedAbsences"), page.Value("TotalJustifiedAbsences"), page.Value("TotalHolidays") });
        }
        finally
        {
            site.Sql("UPDATE parameters SET value = 0 WHERE name = 'PortalUseDemo'");
        }
    }

    [Fact]
    public void OnlyOwnDataUserHasNoSelectorAndGetsTheirOwnEmployee()
    {
        Browser page = new Browser(site).SignIn("ana", "EN");
        // A user limited to their own data gets no department tree at all.
        Assert.DoesNotContain("TreeDeps", page.Page);

        page.Report(first.ToString("yyyy-MM-dd"), first.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd"));

        Assert.Equal(1, page.Rows);
        // Cell 12 is the last column of a row, the one that reads "2" for r1 above.
        Assert.Equal("1", page.Row("e1")[12]);
    }

    [Theory]
    [InlineData("2023-03-31", "2023-03-14")]
    [InlineData("2023-02-01", "2023-03-14")]
    [InlineData("2023-03-01", "2023-03-01")]
    public void ChangingTheStartDateKeepsTheEndWithinAMonthAfterIt(string endDate, string expected)
    {
        // From a start of 2023-02-15, the end may run to 2023-03-14 at most. An end of 2023-03-31,
        // past that, and one of 2023-02-01, before the start, both become 2023-03-14, while
        // 2023-03-01 stays.
        Browser page = new Browser(site).SignIn("tester", "EN").Post("ASPxDateEdit1", "2023-02-15", "ASPxDateEdit2", endDate);

        // The date input writes its value attribute ahead of the name, as the stub's
        // AddAttributesToRender orders them.
        Assert.Contains("value=\"" + expected + "\" name=\"ASPxDateEdit2\"", page.Page);
    }
}
