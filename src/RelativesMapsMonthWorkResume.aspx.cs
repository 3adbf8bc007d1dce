/*
 * Builds a monthly work summary for a date range and a set of employees, and shows it in a
 * DevExpress document viewer. On the first request Page_Load checks the session and the user's
 * access, writes an audit entry and sets the range to the current month. The report button writes
 * a second audit entry and calls LoadReport, which either fills a fixed demo table or calls
 * GenerateData; GenerateData calls AddEmployeeRow once per employee, and GenerateReport hands the
 * finished table and totals to the report object. The result table and nine running totals live in
 * Session, so they outlast a postback and have to be reset before each new run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

using DevExpress.Web.ASPxTreeList;


using time.track.logic;
using time.track.utils;
using System.Data.SqlClient;
using System.Linq.Expressions;
using System.Drawing;
using DevExpress.XtraReports.UI;

/// <summary>
/// Members used here without a declaration, such as TimeTrackLogic, the logged-in user fields,
/// OnlyIsData, ShowAlertBox and the redirect helpers, come from BasePage or its bases.
/// </summary>
public class EmployeesMonthWorkResume : BasePage
{
 
    /// <summary>
    /// Built only when employees are picked from the tree. AddEmployeeRow reads its row count for
    /// the count column, so in that mode it must be fully filled before the first AddEmployeeRow
    /// call.
    /// </summary>
    private DataTable employees;

    protected System.Web.UI.WebControls.Label lblAccountType;
    protected System.Web.UI.WebControls.TextBox txtLName;
    protected System.Web.UI.WebControls.RequiredFieldValidator rqLName;
    protected System.Web.UI.WebControls.TextBox txtAddress1;
    protected System.Web.UI.WebControls.RequiredFieldValidator rqAddress;
    /// <summary>
    /// Private, so Page_Load looks it up by id inside ddNodes whenever it is still null.
    /// </summary>
    private DevExpress.Web.ASPxTreeList.ASPxTreeList TreeDeps;
    protected System.Web.UI.UpdatePanel UpdatePanel1;
    protected System.Web.UI.WebControls.Panel MainPanel;
    protected System.Web.UI.WebControls.Panel GridPanel;
    protected System.Web.UI.WebControls.Image ImageTitle;
    protected System.Web.UI.WebControls.Label Label28;
    protected DevExpress.Web.ASPxLabel ASPxLabel3;
    /// <summary>
    /// Drop-down editor that hosts the TreeDeps tree; InitData hides it when OnlyIsData is set.
    /// </summary>
    protected DevExpress.Web.ASPxDropDownEdit ddNodes;
    protected DevExpress.Web.ASPxLabel ASPxLabel4;
    /// <summary>
    /// Start of the range, compared against ASPxDateEdit2 in GenerateData and in
    /// ASPxDateEdit1_DateChanged.
    /// </summary>
    protected DevExpress.Web.ASPxDateEdit ASPxDateEdit1;
    protected DevExpress.Web.ASPxLabel ASPxLabel1;
    protected DevExpress.Web.ASPxDateEdit ASPxDateEdit2;
    protected DevExpress.Web.ASPxButton ASPxButtonReport;
    /// <summary>
    /// Hidden by GenerateReport when there is nothing to show, and shown again when a report opens.
    /// </summary>
    protected DevExpress.XtraReports.Web.ASPxWebDocumentViewer ASPxWebDocumentViewer1;

    /// <summary>
    /// Gets the master page.
    /// </summary>
    /// <value>The master page.</value>
    public MasterPage Master
    {
        get
        {
            return base.Master;
        }
    }

    /// <summary>
    /// Stored under the session key "result". Before the first run the entry is missing, so the
    /// getter returns null, and GenerateReport treats null as no data.
    /// </summary>
    DataTable result
    {
        get { return (DataTable)Session["result"]; }
        set { Session.Add("result", value); }
    }

    /// <summary>
    /// Reading this or any other int total below before it has been set throws, because unboxing a
    /// missing Session entry fails. GenerateData and the demo branch of LoadReport set all nine
    /// before AddEmployeeRow or GenerateReport reads them.
    /// </summary>
    int totalVacations
    {
        get { return (int)Session["totalVacations"]; }
        set { Session.Add("totalVacations", value); }
    }

    /// <summary>
    /// Each total is kept as an hours and minutes pair, and minutes can grow past 59 while
    /// employees are added. GenerateReport carries whole hours out of the minutes before it formats
    /// them.
    /// </summary>
    int totalMinHours
    {
        get { return (int)Session["totalMinHours"]; }
        set { Session.Add("totalMinHours", value); }
    }

    int totalMinMinutes
    {
        get { return (int)Session["totalMinMinutes"]; }
        set { Session.Add("totalMinMinutes", value); }
    }

    int totalWorkHours
    {
        get { return (int)Session["totalWorkHours"]; }
        set { Session.Add("totalWorkHours", value); }
    }

    int totalWorkMinutes
    {
        get { return (int)Session["totalWorkMinutes"]; }
        set { Session.Add("totalWorkMinutes", value); }
    }

    int totalUnjustifiedHours
    {
        get { return (int)Session["totalUnjustifiedHours"]; }
        set { Session.Add("totalUnjustifiedHours", value); }
    }

    int totalUnjustifiedMinutes
    {
        get { return (int)Session["totalUnjustifiedMinutes"]; }
        set { Session.Add("totalUnjustifiedMinutes", value); }
    }

    int totalJustifiedHours
    {
        get { return (int)Session["totalJustifiedHours"]; }
        set { Session.Add("totalJustifiedHours", value); }
    }

    int totalJustifiedMinutes
    {
        get { return (int)Session["totalJustifiedMinutes"]; }
        set { Session.Add("totalJustifiedMinutes", value); }
    }


    /// <summary>
    /// Hooks Page_Load through InitializeComponent before the base initialisation runs, so the Load
    /// event is handled.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    #region Web Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    private void Page_Load(object sender, System.EventArgs e)
    {
        // A null TimeTrackLogic is taken to mean the session has expired. The user is sent to
        // login with this page's path, and no other step runs.
        if (TimeTrackLogic == null)
        {
            RedirectToLoginN("SessionExpired", Request.Url.LocalPath);
            return;
        }

        // When the field is not set, the tree is found by its id inside the ddNodes drop-down.
        if (TreeDeps == null)
        {
            TreeDeps = ddNodes.FindControl("TreeDeps") as ASPxTreeList; // TreeDeps esta dentro de ddNodes
            
        }

        // Bound on every request, postbacks included, before the access check and before any click
        // handler reads the selected nodes.
        TreeDeps.DataSource = dtDepartmentsEmployeesTree;
        TreeDeps.DataBind();

        loadLanguageResources();

        // The access check comes after the language resources load, so the refusal message appears
        // in the selected language. A refused user's postback of the report button builds no report.
        if (!UserFunctions.Contains(Oids.oidFunctionstimetrackPortalReportsMonthResume))
        {
            // Postback events are raised after Load, so removing the handler here is enough to
            // keep Button1_Click from running for this request.
            ASPxButtonReport.Click -= Button1_Click;
            ShowAlertBox(time.track.logic.Resources.Localization.Resx.YouAreNotAllowedToAccessThisPage, "Warning", HomeUrl);
            return;
        }

        // Runs only on the first plain request. Callbacks and postbacks keep the dates and tree
        // state the user has already set.
        if (!IsCallback && !IsPostBack)
        {
          

            TreeDeps.ExpandAll();

            // Each language's text is built from the same resource keys: the ViewPage template is
            // formatted with the report title. The four texts go to addSystemAudit in PT, EN, FR,
            // ES order.
            string portugues = string.Format(time.track.logic.Shared.Rm_GetString("ViewPage", "PT"), time.track.logic.Shared.Rm_GetString("ReportMonthlySummary", "PT"));
            string english = string.Format(time.track.logic.Shared.Rm_GetString("ViewPage", "EN"), time.track.logic.Shared.Rm_GetString("ReportMonthlySummary", "EN"));
            string french = string.Format(time.track.logic.Shared.Rm_GetString("ViewPage", "FR"), time.track.logic.Shared.Rm_GetString("ReportMonthlySummary", "FR"));
            string spanish = string.Format(time.track.logic.Shared.Rm_GetString("ViewPage", "ES"), time.track.logic.Shared.Rm_GetString("ReportMonthlySummary", "ES"));
            TimeTrackLogic.Logic.Core.addSystemAudit(Oids.oidSystemAuditTypeAction, portugues, english, french, spanish, loggedIdUser, "Portal");

            SaveLog(loggedIdUser, loggedUsername, AccountID, Request.Url.AbsolutePath);
            Session["dt"] = null;

            // Sets the default range and hides the tree in OnlyIsData mode. It is called only on
            // the first request.
            InitData();


        }



    }


    /// <summary>
    /// Called from Button1_Click. It fills result and the totals from either demo data or real
    /// data, then always calls GenerateReport, which shows either the report or a no-data alert.
    /// </summary>
    private void LoadReport()
    {
        // In demo mode the date range and tree selection are ignored: an info alert is shown and
        // result gets two fixed rows.
        if (TimeTrackLogic.Logic.Parameters.PortalUseDemo)
        {
            ShowAlertBox(time.track.logic.Resources.Localization.Resx.PortalInDemoModeTheDataPresentedMayNotComplyWithTheFiltersApplied, "Info");

            // Same thirteen columns, in the same order, as GenerateData builds, so GenerateReport
            // and the report object always receive one table shape.
            result = new DataTable();
            result.Columns.Add("idEmployee", typeof(string));
            result.Columns.Add("number", typeof(string));
            result.Columns.Add("name", typeof(string));
            result.Columns.Add("department", typeof(string));
            result.Columns.Add("minWorkHours", typeof(string));
            result.Columns.Add("totalWorkHours", typeof(string));
            result.Columns.Add("injustifiedAbsences", typeof(string));
            result.Columns.Add("justifiedAbsences", typeof(string));
            result.Columns.Add("daysWork", typeof(string));
            result.Columns.Add("holidays", typeof(string));
            result.Columns.Add("justifyString", typeof(string));
            result.Columns.Add("obs", typeof(string));
            result.Columns.Add("count", typeof(string));
            // Values follow the column order: id, number, name, department, required, worked,
            // unjustified, justified, worked days, vacation days, reasons text, observations and
            // count.
            result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Almeida", "Departamento Desenvolvimento Software",
                "304h 0min", "199h 42min", "2h 20min",
                "64h 0min", "38 dia(s)", "1 dia",
                "Falta Injustificada (8)", "", "2");
            result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Sousa", "Departamento Desenvolvimento Software",
                "216h 0min", "144h 12min", "10h 44min",
                "88h 0min", "27 dia(s)", "1 dia",
                "Falta Injustificada (12)", "2 Inconsistências", "2");


            // These totals equal the sums of the two demo rows. For example, 199h 42min plus 144h
            // 12min is 343h 54min, and 2h 20min plus 10h 44min is 13h 4min. Change them together
            // with the rows.
            totalVacations = 2;
            totalMinMinutes = 0;
            totalMinHours = 520;
            totalWorkMinutes = 54;
            totalWorkHours = 343;
            totalUnjustifiedMinutes = 4;
            totalUnjustifiedHours = 13;
            totalJustifiedMinutes = 0;
            totalJustifiedHours = 152;
        }
        else
        {
            // GenerateData returns -1 for a reversed range, 0 for an empty selection and 1
            // otherwise, even after a logged exception.
            int generated = GenerateData();
            if (generated <= 0)
            {
                // After a -1 return, the previous run's table is still in Session. Clearing it
                // here keeps GenerateReport from showing stale rows.
                result = null;
            }
        }
        GenerateReport();
    }


    /// <summary>
    /// traduz o texto da página de acordo com o idioma seleccionado
    /// </summary>
    private void loadLanguageResources()
    {
        // Any failure while setting the texts is swallowed, so the labels can keep their markup
        // text.
        try
        {
            // Called before the Resx lookups below, so the language it picks applies to them.
            setLanguageFromSelect();
            Label28.Text = time.track.logic.Resources.Localization.Resx.ReportMonthlySummary;
            ASPxLabel3.Text = time.track.logic.Resources.Localization.Resx.Employees + ":";
            ASPxLabel1.Text = time.track.logic.Resources.Localization.Resx.EndDate + ":";
            ASPxLabel4.Text = time.track.logic.Resources.Localization.Resx.StartDate + ":";
            ASPxButtonReport.Text = time.track.logic.Resources.Localization.Resx.SeeReport;
        }
        catch { }
    }


    /// <summary>
    /// Inicializa os dados quando não é postback
    /// </summary>
    private void InitData()
    {
        // In OnlyIsData mode the tree and its label are hidden, and GenerateData reports only the
        // logged-in employee.
        if (OnlyIsData)
        {
            TreeDeps.Enabled = false;
            TreeDeps.Visible = false;
            ddNodes.Visible = false;
            ASPxLabel3.Visible = false;
        }
        // Defaults to the current calendar month. In a 30-day month the range runs from day 1 to
        // day 30, both at midnight.
        ASPxDateEdit1.Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
        ASPxDateEdit2.Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month));
    }


    /// <summary>
    /// Gera os dados para o resumo mensal
    /// </summary>
    private int GenerateData()
    {

        // Compares full DateTime values, so equal dates pass and give a one-day range.
        if (ASPxDateEdit1.Date > ASPxDateEdit2.Date)
        {
            ShowAlertBox(time.track.logic.Resources.Localization.Resx.TheStartDateMayNotExceedTheEndDate, "Error");
            return -1;
        }
        try
        {
            // Clears the session entry "generatedReport" at the start of each real run.
            Page.Session["generatedReport"] = null;

            // A new table replaces the one kept in Session, so rows from an earlier run never
            // carry over. The column order must match the Rows.Add call in AddEmployeeRow.
            result = new DataTable();
            result.Columns.Add("idEmployee", typeof(string));
            result.Columns.Add("number", typeof(string));
            result.Columns.Add("name", typeof(string));
            result.Columns.Add("department", typeof(string));
            result.Columns.Add("minWorkHours", typeof(string));
            result.Columns.Add("totalWorkHours", typeof(string));
            result.Columns.Add("injustifiedAbsences", typeof(string));
            result.Columns.Add("justifiedAbsences", typeof(string));
            result.Columns.Add("daysWork", typeof(string));
            result.Columns.Add("holidays", typeof(string));
            result.Columns.Add("justifyString", typeof(string));
            result.Columns.Add("obs", typeof(string));
            result.Columns.Add("count", typeof(string));


            // The totals live in Session and AddEmployeeRow only adds to them, so they must be
            // zeroed here or the previous run's figures would be counted again.
            totalVacations = 0;
            totalMinHours = 0;
            totalMinMinutes = 0;
            totalWorkHours = 0;
            totalWorkMinutes = 0;
            totalUnjustifiedHours = 0;
            totalUnjustifiedMinutes = 0;
            totalJustifiedHours = 0;
            totalJustifiedMinutes = 0;


            if (OnlyIsData)
            {
                // A single row for the logged-in employee's id. employees is not built in this
                // mode, and AddEmployeeRow writes a count of 1.
                AddEmployeeRow(loggedIdEmployees);
            }
            else
            {
                // With nothing selected, an alert is shown and 0 is returned. result is then an
                // empty table, and LoadReport sets it to null.
                if (TreeDeps.GetSelectedNodes().Count == 0)
                {
                    ShowAlertBox(time.track.logic.Resources.Localization.Resx.YouMustSelectAtLeastOneEmployee, "Error");
                    return 0;
                }

                // Holds the ids of the selected nodes that pass the filter below; only its row
                // count is read later.
                employees = new DataTable();
                employees.Columns.Add("idEmployees", typeof(string));

                foreach (DevExpress.Web.ASPxTreeList.TreeListNode node in TreeDeps.GetSelectedNodes())
                {
                    // Nodes whose key matches no idEmployees row in loggedEmployeeEmployees are
                    // skipped. The key is placed inside quotes in the filter expression.
                    DataRow[] ro = loggedEmployeeEmployees.Select(string.Format("idEmployees = '{0}'", node.Key));
                    if (ro.Length == 0)
                    {
                        continue;
                    }
                    employees.Rows.Add(node.Key);
                }

                // Second pass over the same selection with the same filter. By now employees holds
                // the full count, which AddEmployeeRow writes into every row's count column. For
                // example, three matching nodes give count 3 on each of the three rows.
                foreach (DevExpress.Web.ASPxTreeList.TreeListNode node in TreeDeps.GetSelectedNodes())
                {
                    DataRow[] ro = loggedEmployeeEmployees.Select(string.Format("idEmployees = '{0}'", node.Key));
                    if (ro.Length == 0)
                    {
                        continue;
                    }
                    AddEmployeeRow(node.Key);   
                }
            }
        }
        catch (Exception ex)
        {
            // The exception is logged and the method still returns 1, so LoadReport keeps whatever
            // rows were added before it.
            time.track.utils.Shared.Log.Error("", ex);
        }
        return 1;
    }


    /// <summary>
    /// Computes one employee's row over the selected range, adds it to result and adds its figures
    /// to the session totals once all its figures are computed. An exception is logged and drops the
    /// row before any of its figures reach the totals.
    /// </summary>
    private void AddEmployeeRow(string idEmployee)
    {
        try
        {

            // The employee's number, name and department come from this table, and a row is added
            // only when it has at least one row.
            DataTable emp = TimeTrackLogic.Logic.DbMethods.getEmployee(idEmployee, false);
            TimeSpan requiredTime = new TimeSpan(0, 0, 0);
            TimeSpan workedTime = new TimeSpan(0, 0, 0);
            TimeSpan unJustAbsences = new TimeSpan(0, 0, 0);
            Hashtable hJustAbsences = new Hashtable();
            Hashtable hUnJustAbsences = new Hashtable();
            int daysWork = 0;
            int nrHolidays = 0;
            string justifyString = "";
            int rdays = 0;
            // Reason names and their counts for fault days, kept as two lists aligned by index and
            // joined into justifyString at the end.
            List<string> faultDayReasons = new List<string>();
            List<int> faultDayReasonCounts = new List<int>();
            string justifiedNrAbsencesDays = "0h 0min";
            string UnjustifiedNrAbsencesDays = "0h 0min";
            // These literal texts remain when GetWorkResume returns null, so no day or hour
            // figures are computed in that case.
            string totalDaysString = "0 dias";
            string totalDaysStringUsed = "0 dias";

            DateTime startDate = ASPxDateEdit1.Date;
            DateTime endDate = ASPxDateEdit2.Date;
            // Each returned row is handled as one dated entry, and its hour columns are read as
            // times of day.
            DataTable dt = TimeTrackLogic.Logic.DbMethods.GetWorkResume(startDate, endDate, idEmployee, "", false, false, false, false, false);
            if (dt != null)
            {
                // Vacation days are counted only when the work data exists, then labelled with
                // GetStringDay; for example, 3 becomes "3" followed by the plural day text.
                nrHolidays = GetNrHolidays(idEmployee, startDate, endDate);
                totalDaysString = nrHolidays + GetStringDay(nrHolidays);


                if (dt.Rows.Count > 0)
                {
                    for (int w = 0; w < dt.Rows.Count; w++)
                    {
                        // Counts rows whose notTratedExceptions flag is set.
                        if (Convert.ToBoolean(dt.Rows[w]["notTratedExceptions"]))
                        {
                            rdays++;
                        }

                        DateTime date = Convert.ToDateTime(dt.Rows[w]["date"]);
                        DateTime minWorkHours = Convert.ToDateTime(dt.Rows[w]["minWorkHours"]);
                        DateTime efectiveWorkHours = Convert.ToDateTime(dt.Rows[w]["efectiveWorkHours"]);
                        DateTime extraHours = Convert.ToDateTime(dt.Rows[w]["extraHours"]);
                        bool isFault = Convert.ToBoolean(dt.Rows[w]["fault"]);
                        // Decides from the row and date whether the day counts as a holiday; only
                        // the extra-hours rule below uses it.
                        bool isHoliday = TimeTrackLogic.Logic.Core.GetHolidayFromWorkResume(dt.Rows[w], date, idEmployee);

                        #region negativeBalancexCountHolidays

                        // On fault days this stays zero, so the shortfall check further down adds
                        // no partial absence for them.
                        TimeSpan checkLessTime = new TimeSpan();

                        if (!isFault)
                        {
                            // Extra hours are left out only when the HiddeExtraHours parameter is
                            // on and the day has an idSchedule other than 1 and is not an absence,
                            // vacation or holiday. Otherwise effective and extra time are added;
                            // for example, 7h 30min plus 1h 15min gives 8h 45min.
                            if (TimeTrackLogic.Logic.Parameters.HiddeExtraHours && Convert.ToInt32(dt.Rows[w]["idSchedule"]) != 1 && !Convert.ToBoolean(dt.Rows[w]["isOnAbsences"]) && !Convert.ToBoolean(dt.Rows[w]["isOnVacancies"]) && !isHoliday)
                            {
                                checkLessTime = new TimeSpan(efectiveWorkHours.Hour, efectiveWorkHours.Minute, 0);
                            }
                            else
                            {
                                checkLessTime = new TimeSpan(efectiveWorkHours.Hour, efectiveWorkHours.Minute, 0) + new TimeSpan(extraHours.Hour, extraHours.Minute, 0);
                            }
                        }
                        else
                        {
                            // Fault branch: works out a time window around the day from its
                            // schedule, then counts the absence reasons recorded in that window.
                            string idSchedule = Oids.oidSchedules;
                            // Midnight is the change-of-day hour used when the schedule gives
                            // none.
                            DateTime hourToChangeDay = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                            bool startPreviousDay = false;
                            bool isIsento = false;
                            try
                            {
                                // If the row has no readable idSchedule, the default id stays and
                                // no schedule is looked up.
                                idSchedule = dt.Rows[w]["idSchedule"].ToString();
                            }
                            catch { }

                            DateTime monthAuxStart = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                            DateTime monthAuxEnd = new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);



                            if (idSchedule != Oids.oidSchedules)
                            {
                                DataTable dtsche = TimeTrackLogic.Logic.DbMethods.GetSchedule(idSchedule);
                                if (dtsche != null)
                                {
                                    if (dtsche.Rows.Count > 0)
                                    {
                                        try
                                        {
                                            // On a missing or bad value the error is logged and
                                            // midnight stays the change-of-day hour.
                                            hourToChangeDay = Convert.ToDateTime(dtsche.Rows[0]["hourToChangeDay"]);
                                        }
                                        catch (Exception ex)
                                        {
                                            time.track.utils.Shared.Log.Error("Error: hourToChangeDay not defined. Use default (00:00)", ex);
                                        }
                                        try
                                        {
                                            startPreviousDay = Convert.ToBoolean(dtsche.Rows[0]["startPreviousDay"]);

                                        }

                                        catch (Exception ex)
                                        {
                                            startPreviousDay = false;
                                            time.track.utils.Shared.Log.Error("Error: startPreviousDay not defined. Use default false", ex);
                                        }
                                        // isento is read without a guard. A null or non-boolean
                                        // value throws, and the catch in AddEmployeeRow drops the
                                        // whole employee row.
                                        isIsento = Convert.ToBoolean(dtsche.Rows[0]["isento"]);

                                        // Window for this schedule: from the previous day at
                                        // 23:59:59 plus the change-of-day time, to the next day at
                                        // 00:00 plus that time. With 06:00 the window runs from
                                        // 05:59:59 on the day to 06:00 on the next day;
                                        // startPreviousDay moves both ends back one day.
                                        if (Convert.ToBoolean(dtsche.Rows[0]["isento"]))
                                        {

                                            monthAuxStart = new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
                                            monthAuxStart = monthAuxStart.AddDays(-1);
                                            monthAuxStart = monthAuxStart.AddHours(hourToChangeDay.Hour);
                                            monthAuxStart = monthAuxStart.AddMinutes(hourToChangeDay.Minute);
                                            if (startPreviousDay)
                                            {
                                                monthAuxStart = monthAuxStart.AddDays(-1);
                                            }

                                            monthAuxEnd = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                                            monthAuxEnd = monthAuxEnd.AddDays(1);
                                            monthAuxEnd = monthAuxEnd.AddHours(hourToChangeDay.Hour);
                                            monthAuxEnd = monthAuxEnd.AddMinutes(hourToChangeDay.Minute);
                                            if (startPreviousDay)
                                            {
                                                monthAuxEnd = monthAuxEnd.AddDays(-1);
                                            }
                                        }
                                        else
                                        {
                                            DateTime entryHour = Convert.ToDateTime(dtsche.Rows[0]["entryHour"]);
                                            DateTime startEntryHour = Convert.ToDateTime(dtsche.Rows[0]["startEntryHour"]);
                                            // stopEntryHour is entryHour minus startEntryHour's
                                            // time of day; for example, 09:00 minus 01:00 gives
                                            // 08:00.
                                            DateTime stopEntryHour = entryHour;
                                            stopEntryHour = stopEntryHour.AddHours(-startEntryHour.Hour);
                                            stopEntryHour = stopEntryHour.AddMinutes(-startEntryHour.Minute);
                                            stopEntryHour = stopEntryHour.AddSeconds(-startEntryHour.Second);


                                            DateTime startExitHour = Convert.ToDateTime(dtsche.Rows[0]["startExitHour"]);
                                            DateTime exitHour = Convert.ToDateTime(dtsche.Rows[0]["exitHour"]);
                                            DateTime stopExitHour = Convert.ToDateTime(dtsche.Rows[0]["stopExitHour"]);

                                            // start is exitHour plus stopExitHour's time of day;
                                            // for example, 18:00 plus 02:00 gives 20:00.
                                            DateTime start = exitHour;
                                            start = start.AddHours(stopExitHour.Hour);
                                            start = start.AddMinutes(stopExitHour.Minute);
                                            start = start.AddSeconds(stopExitHour.Second);


                                            // True when the shifted exit falls before the shifted
                                            // entry or rolls into a later day, as for a schedule
                                            // that crosses midnight.
                                            if (start < stopEntryHour || start.Day > stopEntryHour.Day)
                                            {
                                                // Same window formula as the isento case, from the
                                                // previous day at 23:59:59 plus the change-of-day
                                                // time to the next day at 00:00 plus that time.
                                                monthAuxStart = new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
                                                monthAuxStart = monthAuxStart.AddDays(-1);
                                                monthAuxStart = monthAuxStart.AddHours(hourToChangeDay.Hour);
                                                monthAuxStart = monthAuxStart.AddMinutes(hourToChangeDay.Minute);
                                                if (startPreviousDay)
                                                {
                                                    monthAuxStart = monthAuxStart.AddDays(-1);
                                                }

                                                monthAuxEnd = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                                                monthAuxEnd = monthAuxEnd.AddDays(1);
                                                monthAuxEnd = monthAuxEnd.AddHours(hourToChangeDay.Hour);
                                                monthAuxEnd = monthAuxEnd.AddMinutes(hourToChangeDay.Minute);
                                                if (startPreviousDay)
                                                {
                                                    monthAuxEnd = monthAuxEnd.AddDays(-1);
                                                }
                                            }
                                            else
                                            {
                                                monthAuxStart = new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
                                                monthAuxStart = monthAuxStart.AddDays(-1);
                                                monthAuxStart = monthAuxStart.AddHours(hourToChangeDay.Hour);
                                                monthAuxStart = monthAuxStart.AddMinutes(hourToChangeDay.Minute);
                                                if (startPreviousDay)
                                                {
                                                    monthAuxStart = monthAuxStart.AddDays(-1);
                                                }

                                                monthAuxEnd = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                                                monthAuxEnd = monthAuxEnd.AddDays(1);
                                                monthAuxEnd = monthAuxEnd.AddHours(hourToChangeDay.Hour);
                                                monthAuxEnd = monthAuxEnd.AddMinutes(hourToChangeDay.Minute);
                                                if (startPreviousDay)
                                                {
                                                    monthAuxEnd = monthAuxEnd.AddDays(-1);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The schedule table came back with no rows, so the
                                        // formula runs with the defaults, midnight and
                                        // startPreviousDay false.
                                        monthAuxStart = new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
                                        monthAuxStart = monthAuxStart.AddDays(-1);
                                        monthAuxStart = monthAuxStart.AddHours(hourToChangeDay.Hour);
                                        monthAuxStart = monthAuxStart.AddMinutes(hourToChangeDay.Minute);
                                        if (startPreviousDay)
                                        {
                                            monthAuxStart = monthAuxStart.AddDays(-1);
                                        }

                                        monthAuxEnd = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                                        monthAuxEnd = monthAuxEnd.AddDays(1);
                                        monthAuxEnd = monthAuxEnd.AddHours(hourToChangeDay.Hour);
                                        monthAuxEnd = monthAuxEnd.AddMinutes(hourToChangeDay.Minute);
                                        if (startPreviousDay)
                                        {
                                            monthAuxEnd = monthAuxEnd.AddDays(-1);
                                        }

                                    }
                                }
                                else
                                {
                                    // GetSchedule returned null, so the default values again set
                                    // the window.
                                    monthAuxStart = new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
                                    monthAuxStart = monthAuxStart.AddDays(-1);
                                    monthAuxStart = monthAuxStart.AddHours(hourToChangeDay.Hour);
                                    monthAuxStart = monthAuxStart.AddMinutes(hourToChangeDay.Minute);
                                    if (startPreviousDay)
                                    {
                                        monthAuxStart = monthAuxStart.AddDays(-1);
                                    }

                                    monthAuxEnd = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                                    monthAuxEnd = monthAuxEnd.AddDays(1);
                                    monthAuxEnd = monthAuxEnd.AddHours(hourToChangeDay.Hour);
                                    monthAuxEnd = monthAuxEnd.AddMinutes(hourToChangeDay.Minute);
                                    if (startPreviousDay)
                                    {
                                        monthAuxEnd = monthAuxEnd.AddDays(-1);
                                    }
                                }
                            }
                            else
                            {
                                // No schedule id: with midnight and false this gives the previous
                                // day at 23:59:59 to the next day at 00:00.
                                monthAuxStart = new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
                                monthAuxStart = monthAuxStart.AddDays(-1);
                                monthAuxStart = monthAuxStart.AddHours(hourToChangeDay.Hour);
                                monthAuxStart = monthAuxStart.AddMinutes(hourToChangeDay.Minute);
                                if (startPreviousDay)
                                {
                                    monthAuxStart = monthAuxStart.AddDays(-1);
                                }

                                monthAuxEnd = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                                monthAuxEnd = monthAuxEnd.AddDays(1);
                                monthAuxEnd = monthAuxEnd.AddHours(hourToChangeDay.Hour);
                                monthAuxEnd = monthAuxEnd.AddMinutes(hourToChangeDay.Minute);
                                if (startPreviousDay)
                                {
                                    monthAuxEnd = monthAuxEnd.AddDays(-1);
                                }

                            }



                            // Absences in the window for this day, with isIsento passed on; each
                            // returned row adds one to its reason's count.
                            DataTable absDt = TimeTrackLogic.Logic.DbMethods.GetEmployeeAbsencesFromDate(idEmployee, monthAuxStart, monthAuxEnd, date, isIsento, false, true);
                            if (absDt != null && absDt.Rows.Count > 0)
                            {
                                for (int az = 0; az < absDt.Rows.Count; az++)
                                {
                                    // Absences are tallied by reason name, not by id.
                                    // faultDayReasons and faultDayReasonCounts are parallel
                                    // lists and must stay aligned by index.
                                    string reasonName = absDt.Rows[az]["reasonName"].ToString();

                                    // For example, rows with reasons Sick, Sick and Training give
                                    // the lists [Sick, Training] and [2, 1].
                                    if (faultDayReasons.Contains(reasonName))
                                    {
                                        int idx = faultDayReasons.IndexOf(reasonName);

                                        faultDayReasonCounts[idx] = faultDayReasonCounts[idx] + 1;

                                    }
                                    else
                                    {
                                        faultDayReasons.Add(reasonName);
                                        faultDayReasonCounts.Add(1);


                                    }
                                }
                            }

                        }


                        // The day's required time is the time of day stored in minWorkHours, for
                        // example 08:00 giving 8 hours.
                        TimeSpan dayRequiredTime = new TimeSpan(minWorkHours.Hour, minWorkHours.Minute, minWorkHours.Second);
                        TimeSpan dayWorkedTime = new TimeSpan(checkLessTime.Hours, checkLessTime.Minutes, checkLessTime.Seconds);
                        // A Schedules object is created for every row; only IsWeekIsento and
                        // MinWeekWorkHours are read from it.
                        Schedules schedule = new Schedules(TimeTrackLogic.Logic, idEmployee, date);

                        DateTime startOfWeek = date;
                        DateTime endOfWeek = date;

                        // For a weekly-exempt schedule, the day's required time is replaced by an
                        // even share of the weekly minimum.
                        if (schedule.IsWeekIsento)
                        {
                            int nrDaysWorkInWeek = 0;
                            int minWeekWorkMinutes = 0;

                            // The week runs Monday to Sunday and ends one second before the next
                            // Monday, counted from date's own time. A Wednesday starts two days
                            // back and ends five days ahead, minus one second.
                            switch (date.DayOfWeek)
                            {
                                case DayOfWeek.Monday:
                                    startOfWeek = date;
                                    endOfWeek = date.AddDays(7).AddSeconds(-1);
                                    break;
                                case DayOfWeek.Tuesday:
                                    startOfWeek = date.AddDays(-1);
                                    endOfWeek = date.AddDays(6).AddSeconds(-1);
                                    break;
                                case DayOfWeek.Wednesday:
                                    startOfWeek = date.AddDays(-2);
                                    endOfWeek = date.AddDays(5).AddSeconds(-1);
                                    break;
                                case DayOfWeek.Thursday:
                                    startOfWeek = date.AddDays(-3);
                                    endOfWeek = date.AddDays(4).AddSeconds(-1);
                                    break;
                                case DayOfWeek.Friday:
                                    startOfWeek = date.AddDays(-4);
                                    endOfWeek = date.AddDays(3).AddSeconds(-1);
                                    break;
                                case DayOfWeek.Saturday:
                                    startOfWeek = date.AddDays(-5);
                                    endOfWeek = date.AddDays(2).AddSeconds(-1);
                                    break;
                                case DayOfWeek.Sunday:
                                    startOfWeek = date.AddDays(-6);
                                    endOfWeek = date.AddDays(1).AddSeconds(-1);
                                    break;
                            }

                            // Another GetWorkResume call for each such day; its row count is used
                            // as the number of working days in the week.
                            nrDaysWorkInWeek = TimeTrackLogic.Logic.DbMethods.GetWorkResume(startOfWeek, endOfWeek, idEmployee, "", false, false, false, false, false).Rows.Count;

                            // The weekly minimum is stored as a DateTime whose day of the month
                            // above 1 counts whole days. Day 2 at 16:00 gives 1440 plus 960, which
                            // is 2400 minutes, or 40 hours.
                            DateTime auxDate = schedule.MinWeekWorkHours;
                            while (auxDate.Day > 1)
                            {
                                minWeekWorkMinutes += 1440;
                                auxDate = auxDate.AddDays(-1);
                            }
                            minWeekWorkMinutes += auxDate.Hour * 60;
                            minWeekWorkMinutes += auxDate.Minute;
                            // The weekly minimum is spread evenly over the days that have
                            // work-resume rows in that Monday-to-Sunday week, using integer
                            // division. 2400 / 5 = 480 minutes, or 8h per day, while 2400 / 7 =
                            // 342 and the remainder is dropped. If the week has no rows, the
                            // division by zero throws and the catch in AddEmployeeRow leaves this
                            // employee out of the report.
                            dayRequiredTime = TimeSpan.FromMinutes(minWeekWorkMinutes / nrDaysWorkInWeek);

                        }


                        // The required and worked time become the minWorkHours and totalWorkHours
                        // columns.
                        requiredTime += dayRequiredTime;
                        workedTime += dayWorkedTime;

                        TimeSpan shortfall = new TimeSpan(0, 0, 0, 0, 0);
                        // A shortfall counts only when the day has some worked time below the
                        // requirement. For example, 8h required and 6h 30min worked leave 1h
                        // 30min, while a day with zero worked time adds nothing.
                        if (dayWorkedTime < dayRequiredTime && dayWorkedTime != new TimeSpan(0, 0, 0, 0, 0))
                        {
                            shortfall = dayRequiredTime - dayWorkedTime;
                            // One entry per calendar date. A later row on the same date still adds
                            // to unJustAbsences but is not stored here, so
                            // GetUnjustifiedNrAbsencesDays cannot subtract it.
                            if (!hUnJustAbsences.ContainsKey(date.Date))
                            {
                                hUnJustAbsences.Add(date.Date, new Absences(TimeTrackLogic.Logic, date.Date, date.Date, Oids.oidReasonsFault, shortfall.Days, shortfall.Hours, shortfall.Minutes));
                            }
                        }


                        // Running total of shortfalls; it goes to GetUnjustifiedNrAbsencesDays as
                        // the computed part of unjustified time.
                        unJustAbsences = unJustAbsences.Add(shortfall);

                        // A worked day is any row with a positive required time, whatever time was
                        // actually worked.
                        if (dayRequiredTime.TotalMinutes > 0.0)
                        {
                            daysWork++;

                        }

                        #endregion
                    }
                }
            }



            // Whole days are folded into hours so totals over 24h read correctly; 2 days 3h 15min
            // becomes 51h 15min.
            int requiredHours = requiredTime.Hours + (requiredTime.Days * 24);
            int workedHours = workedTime.Hours + (workedTime.Days * 24);

            // The " dia(s)" suffix is fixed text here, unlike the vacation count, which uses
            // GetStringDay.
            totalDaysStringUsed = daysWork + " dia(s)";
            string requiredText = requiredHours + "h " + requiredTime.Minutes + "min";
            string workedText = workedHours + "h " + workedTime.Minutes + "min";

            // Must run before the unjustified call, because it fills the justified map by start
            // date that the next call uses to take back shortfalls.
            justifiedNrAbsencesDays = GetJustifiedNrAbsencesDays(idEmployee, startDate, endDate, out hJustAbsences);
            UnjustifiedNrAbsencesDays = GetUnjustifiedNrAbsencesDays(idEmployee, startDate, endDate, unJustAbsences, hUnJustAbsences, hJustAbsences);
            // Produces text such as " Sick (2); Training (1);", with a leading space and a
            // trailing semicolon.
            for (int r = 0; r < faultDayReasons.Count; r++)
            {

                justifyString = justifyString + " " + faultDayReasons[r] + " (" + faultDayReasonCounts[r] + ");";
            }


            // Each employee's figures are added to the session totals before the row itself is
            // written to result.
            totalVacations += nrHolidays;
            totalMinHours += requiredHours;
            totalMinMinutes += requiredTime.Minutes;
            totalWorkHours += workedHours;
            totalWorkMinutes += workedTime.Minutes;

            // Assumes hours, then 'h', then minutes ending in "min". "12h 5min" splits into "12"
            // and " 5min", which become 12 and 5; leading spaces are accepted by Convert.ToInt32.
            string[] hoursAndMinutes = justifiedNrAbsencesDays.Split('h');
            // If any part fails to parse, the remaining additions are skipped. Justified figures
            // already added stay in the totals.
            try
            {
                totalJustifiedHours += Convert.ToInt32(hoursAndMinutes[0]);
                totalJustifiedMinutes += Convert.ToInt32(hoursAndMinutes[1].Replace("min", ""));

                hoursAndMinutes = UnjustifiedNrAbsencesDays.Split('h');

                totalUnjustifiedHours += Convert.ToInt32(hoursAndMinutes[0]);
                totalUnjustifiedMinutes += Convert.ToInt32(hoursAndMinutes[1].Replace("min", ""));
            }
            catch { }

            // The obs column is written empty for every real row.
            string minOrSemObs = "";

            if (emp != null && emp.Rows.Count > 0)
            {


                // The count is the number of selected employees, not of rows added: 1 in
                // OnlyIsData mode, otherwise employees' row count.
                int numRows = 0;
                if (OnlyIsData)
                {
                    numRows = 1;
                }
                else
                {
                    numRows = employees.Rows.Count;
                }

                // Argument order must match the thirteen columns built in GenerateData.
                result.Rows.Add(idEmployee, emp.Rows[0]["number"], emp.Rows[0]["name"], emp.Rows[0]["department"],
                        requiredText, workedText, UnjustifiedNrAbsencesDays,
                        justifiedNrAbsencesDays, totalDaysStringUsed, totalDaysString,
                        justifyString, minOrSemObs, numRows);

            }


        }
        catch (Exception ex)
        {
            // Any exception is logged and the employee gets no row, while the loop in GenerateData
            // goes on to the next employee.
            time.track.utils.Shared.Log.Error("", ex);
        }


    }

    /// <summary>
    /// Returns the singular day text, with a leading space, only for exactly 1. Zero and every
    /// other count get the plural text.
    /// </summary>
    private string GetStringDay(int nrDays)
    {
        if (nrDays == 1)
        {
            return " " + time.track.logic.Resources.Localization.Resx.Day;
        }
        else
        {
            return " " + time.track.logic.Resources.Localization.Resx.DaysLowD;
        }
    }


    /// <summary>
    /// Adds up vacation days inside the range. Each vacation is clipped to the range and then
    /// counted by Absences.CalculateNumbDays, which decides which days count.
    /// </summary>
    private int GetNrHolidays(string idEmpTmp, DateTime startDate, DateTime endDate)
    {
        int nrHolidays = 0;

        DataTable vacations = TimeTrackLogic.Logic.DbMethods.getEmployeeVacations(idEmpTmp, false);

        if (vacations == null)
        {
            return 0;
        }

        foreach (DataRow row in vacations.Rows)
        {
            DateTime vacationStart = Convert.ToDateTime(row["startDate"]);
            DateTime vacationEnd = Convert.ToDateTime(row["endDate"]);

            // A vacation lying wholly before or wholly after the range is skipped.
            if (vacationStart < startDate && vacationEnd < startDate)
            {
                continue;
            }
            else if (vacationStart > endDate && vacationEnd > endDate)
            {
                continue;
            }

            // Clipping: a vacation from the 25th of the previous month to the 3rd, with a range
            // from the 1st to the 30th, is counted from the 1st to the 3rd.
            if (vacationStart <= startDate)
            {
                vacationStart = startDate;
            }
            if (vacationEnd >= endDate)
            {
                vacationEnd = endDate;
            }

            // A new Absences object is created for each vacation row.
            Absences a = new Absences(TimeTrackLogic.Logic);
            nrHolidays += a.CalculateNumbDays(idEmpTmp, vacationStart, vacationEnd);
        }

        return nrHolidays;
    }


    /// <summary>
    /// Returns the total time of non-fault absences in the range as text. It also fills the out map
    /// with one absence per start date, which the unjustified total uses.
    /// </summary>
    private string GetJustifiedNrAbsencesDays(string idEmpTmp, DateTime startDate, DateTime endDate, out Hashtable hJustifiedAbsences)
    {
        TimeSpan ts = new TimeSpan(0, 0, 0, 0, 0);
        hJustifiedAbsences = new Hashtable();
        // Text for zero time, returned when there are no absences to add.
        string res = Utils.BuildTotalAbsenceTime(ts.Days, ts.Hours, ts.Minutes, true);
        // Extends the end to 23:59:59 so that absences on the last day of the range are included.
        endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59);

        DataTable excN = TimeTrackLogic.Logic.DbMethods.GetEmployeeDatePeriodAbsences(idEmpTmp, startDate, endDate);

        if (excN == null)
        {
            return res;
        }
        if (excN.Rows.Count == 0)
        {
            return res;
        }
        // Fault-reason rows are taken out of excN, so only justified absences remain for the sum.
        DataRow[] removeRows = excN.Select("idReason = '" + Oids.oidReasonsFault + "'");

        if (removeRows == null)
        {
            return res;
        }

        for (int w = 0; w < removeRows.Length; w++)
        {
            excN.Rows.Remove(removeRows[w]);
        }

        if (excN.Rows.Count > 0)
        {
            for (int w = 0; w < excN.Rows.Count; w++)
            {
                int thours = Convert.ToInt32(excN.Rows[w]["hours"]);
                int tminutes = Convert.ToInt32(excN.Rows[w]["minutes"]);

                string rn = excN.Rows[w]["idReason"].ToString();
                int nbd = Convert.ToInt32(excN.Rows[w]["numberDays"]);
                DateTime sd = Convert.ToDateTime(excN.Rows[w]["startDate"]);
                DateTime ed = Convert.ToDateTime(excN.Rows[w]["endDate"]);

                // Only the first absence for a given start date goes into the map, but every row's
                // time is added to the total.
                if (!hJustifiedAbsences.ContainsKey(sd.Date))
                {
                    hJustifiedAbsences.Add(sd.Date, new Absences(TimeTrackLogic.Logic, sd, ed, rn, nbd, thours, tminutes));
                }
                // Hours are added one row at a time; for example, 3h 45min plus 2h 30min gives 6h
                // 15min. Past 24h the time moves into Days, which is passed on to
                // BuildTotalAbsenceTime.
                ts += new TimeSpan(0, thours, tminutes, 0, 0);
            }
        }
        return Utils.BuildTotalAbsenceTime(ts.Days, ts.Hours, ts.Minutes, true);

    }

    /// <summary>
    /// Unjustified time is the hours and minutes of recorded fault absences plus the computed daily
    /// shortfalls, minus shortfalls on dates that also have a justified absence.
    /// </summary>
    private string GetUnjustifiedNrAbsencesDays(string idEmpTmp, DateTime startDate, DateTime endDate, TimeSpan unJustAbsencesAux, Hashtable hInjustAbsences, Hashtable hJustAbsences)
    {
        TimeSpan ts = new TimeSpan(0, 0, 0, 0, 0);
        string res = Utils.BuildTotalAbsenceTime(ts.Days, ts.Hours, ts.Minutes, true);
        // Same end-of-day extension as for justified absences, so the last day is included.
        endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59);

        // Absences of the fault reason only; the Select below applies the same reason filter to
        // the returned rows.
        DataTable excN = TimeTrackLogic.Logic.DbMethods.GetEmployeeDatePeriodAbsencesByReason(idEmpTmp, startDate, endDate, Oids.oidReasonsFault);

        if (excN == null)
        {
            return res;
        }



        DataRow[] pickRows = excN.Select("idReason = '" + Oids.oidReasonsFault + "'");

        if (pickRows == null)
        {
            ts = ts.Add(new TimeSpan(unJustAbsencesAux.Days, unJustAbsencesAux.Hours, unJustAbsencesAux.Minutes, 0, 0));
            return Utils.BuildTotalAbsenceTime(ts.Days, ts.Hours, ts.Minutes, true);
        }

        // With no fault records, ts stays zero and only the adjusted shortfalls are returned.
        if (pickRows.Length != 0)
        {
            for (int w = 0; w < pickRows.Length; w++)
            {
                int thours = Convert.ToInt32(pickRows[w]["hours"]);
                int tminutes = Convert.ToInt32(pickRows[w]["minutes"]);

                ts = ts.Add(new TimeSpan(0, thours, tminutes, 0, 0));
            }
        }

        // A shortfall on a date that starts a justified absence is taken back by that entry's
        // TimeAbsence. With 3h of shortfalls, 1h 30min of them on such a date, and 8h of fault
        // records, the result is 9h 30min.
        foreach (DateTime sd in hInjustAbsences.Keys)
        {
            Absences abs = (Absences)hInjustAbsences[sd];
            if (hJustAbsences.ContainsKey(abs.StartDate.Date))
            {
                unJustAbsencesAux = unJustAbsencesAux.Subtract(abs.TimeAbsence);
            }
        }
        // Seconds are dropped when the adjusted shortfall is added.
        ts = ts.Add(new TimeSpan(unJustAbsencesAux.Days, unJustAbsencesAux.Hours, unJustAbsencesAux.Minutes, 0, 0));
        return Utils.BuildTotalAbsenceTime(ts.Days, ts.Hours, ts.Minutes, true);
    }

    private void GenerateReport()
    {
        try
        {
            // Null covers a failed run or an invalid range, and zero rows covers a run where no
            // employee produced a row. Both hide the viewer and show an info alert.
            if (result == null || result.Rows.Count == 0)
            {
                ASPxWebDocumentViewer1.Visible = false;
                ShowAlertBox(time.track.logic.Resources.Localization.Resx.ThereArentDataToGenerateTheReport, "Info");
            }
            else
            {

                time.track.RelEmplMonthWorkResume _employeesMonthWorkResume = new time.track.RelEmplMonthWorkResume(TimeTrackLogic.Logic);

                string totalMns = "";
                // Carries whole hours out of the minutes; 130 minutes becomes 2 more hours and 10
                // minutes. The session values are changed in place, and running this again changes
                // nothing, since the minutes stay under 60.
                while (totalMinMinutes >= 60)
                {
                    totalMinMinutes -= 60;
                    totalMinHours++;
                }
                totalMns = totalMinHours + "h " + totalMinMinutes + "min";
                string totalWorks = "";
                while (totalWorkMinutes >= 60)
                {
                    totalWorkMinutes -= 60;
                    totalWorkHours++;
                }

                totalWorks = totalWorkHours + "h " + totalWorkMinutes + "min";
                string totalUnjust = "";
                while (totalUnjustifiedMinutes >= 60)
                {
                    totalUnjustifiedMinutes -= 60;
                    totalUnjustifiedHours++;
                }

                totalUnjust = totalUnjustifiedHours + "h " + totalUnjustifiedMinutes + "min";
                string totalJust = "";
                while (totalJustifiedMinutes >= 60)
                {
                    totalJustifiedMinutes -= 60;
                    totalJustifiedHours++;
                }

                totalJust = totalJustifiedHours + "h " + totalJustifiedMinutes + "min";


                // The table, the typed range, the vacation total with its day label, the four time
                // totals and the localized title go to the report object.
                _employeesMonthWorkResume.addData(result, ASPxDateEdit1.Date, ASPxDateEdit2.Date,
                                                    totalVacations + GetStringDay(totalVacations),
                                                    totalMns, totalWorks, totalUnjust, totalJust, time.track.logic.Resources.Localization.Resx.MonthlySummary, TimeTrackLogic.BrandConfig);

                ASPxWebDocumentViewer1.Visible = true;
                // The report object is opened in the viewer and also kept in Session under
                // "EmployeesMonthWorkResume".
                ASPxWebDocumentViewer1.OpenReport(_employeesMonthWorkResume);

                Session["EmployeesMonthWorkResume"] = _employeesMonthWorkResume;

            }
        }
        catch (Exception ex)
        {
            time.track.utils.Shared.Log.Error("", ex);
        }

    }




    /// <summary>
    /// Writes an audit entry naming the selected employees and the range, then builds the report.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {

        string employeeNumbers = "";
        // Uses the same filter as GenerateData, so the audit names only employees that can get a
        // row. The list is empty when nothing matches.
        foreach (DevExpress.Web.ASPxTreeList.TreeListNode node in TreeDeps.GetSelectedNodes())
        {
            DataRow[] ro = loggedEmployeeEmployees.Select(string.Format("idEmployees = '{0}'", node.Key));
            if (ro.Length == 0)
            {
                continue;
            }
            if (employeeNumbers != "")
            {
                employeeNumbers += ", ";
            }
            // Numbers are joined with ", ", for example "12, 45, 301".
            employeeNumbers += Convert.ToInt32(ro[0]["number"]);
        }
        // The ConsultReport template takes the report title, the employee numbers and both dates
        // exactly as typed in the editors.
        string portugues = string.Format(time.track.logic.Shared.Rm_GetString("ConsultReport", "PT"), time.track.logic.Shared.Rm_GetString("ReportMonthlySummary", "PT"), employeeNumbers, ASPxDateEdit1.Text, ASPxDateEdit2.Text);
        string english = string.Format(time.track.logic.Shared.Rm_GetString("ConsultReport", "EN"), time.track.logic.Shared.Rm_GetString("ReportMonthlySummary", "EN"), employeeNumbers, ASPxDateEdit1.Text, ASPxDateEdit2.Text);
        string french = string.Format(time.track.logic.Shared.Rm_GetString("ConsultReport", "FR"), time.track.logic.Shared.Rm_GetString("ReportMonthlySummary", "FR"), employeeNumbers, ASPxDateEdit1.Text, ASPxDateEdit2.Text);
        string spanish = string.Format(time.track.logic.Shared.Rm_GetString("ConsultReport", "ES"), time.track.logic.Shared.Rm_GetString("ReportMonthlySummary", "ES"), employeeNumbers, ASPxDateEdit1.Text, ASPxDateEdit2.Text);
        TimeTrackLogic.Logic.Core.addSystemAudit(Oids.oidSystemAuditTypeAction, portugues, english, french, spanish, loggedIdUser, "Portal");

        // The audit entry is written before LoadReport, so a request with a reversed range or an
        // empty selection is still recorded.
        LoadReport();
    }

    /// <summary>
    /// Keeps the end date no more than one month length after the start: lastDay is the number of
    /// days in the start's month minus one.
    /// </summary>
    protected void ASPxDateEdit1_DateChanged(object sender, EventArgs e)
    {

        int lastDay = DateTime.DaysInMonth(ASPxDateEdit1.Date.Year, ASPxDateEdit1.Date.Month) - 1;
        // A start after the end moves the end to start plus lastDay. Starting on day 1 of a 31-day
        // month gives day 31.
        if (ASPxDateEdit1.Date.CompareTo(ASPxDateEdit2.Date) > 0)
        {
            ASPxDateEdit2.Date = ASPxDateEdit1.Date.AddDays(lastDay);
        }
        else
        {
            DateTime date2 = ASPxDateEdit1.Date.AddDays(lastDay);
            // The end is pulled back only when it lies beyond start plus lastDay. Starting on day
            // 15 of a 30-day month caps it 29 days later, on day 14 of the next month.
            if (date2.CompareTo(ASPxDateEdit2.Date) < 0)
            {
                ASPxDateEdit2.Date = ASPxDateEdit1.Date.AddDays(lastDay);
            }
        }


    }

    /// <summary>
    /// Clears the report of the ReportViewer when it unloads.
    /// </summary>
    /// <param name="sender">A ReportViewer class instance.</param>
    /// <param name="e">An EventArgs object containing the event data.</param>
    protected void ReportViewer1_Unload(object sender, EventArgs e)
    {
        ((DevExpress.XtraReports.Web.ReportViewer)(sender)).Report = null;
    }
     

}
