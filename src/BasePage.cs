using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Web;
using time.track.logic;

/// <summary>
/// The portal's pages: the signed-in user that sign-in put in Session, what they may see and do, and the
/// page's alerts.
/// </summary>
public class BasePage : System.Web.UI.Page
{
    private DataTable employeesOfUser;

    /// <summary>The signed-in user's logic; null when the session has none.</summary>
    public TimeTrackLogic TimeTrackLogic
    {
        get { return Session["TimeTrackLogic"] as TimeTrackLogic; }
    }

    protected string HomeUrl
    {
        get { return ResolveUrl("~/Login.aspx"); }
    }

    protected string loggedIdUser
    {
        get { return TimeTrackLogic.IdUser; }
    }

    protected string loggedUsername
    {
        get { return TimeTrackLogic.Username; }
    }

    protected string AccountID
    {
        get { return TimeTrackLogic.AccountID; }
    }

    /// <summary>The id of the signed-in user's own employee.</summary>
    protected string loggedIdEmployees
    {
        get { return TimeTrackLogic.IdEmployee; }
    }

    /// <summary>Whether the user may see only their own data.</summary>
    protected bool OnlyIsData
    {
        get { return TimeTrackLogic.OnlyIsData; }
    }

    /// <summary>The ids of the functions that the user holds.</summary>
    protected List<string> UserFunctions
    {
        get
        {
            DataTable functions = TimeTrackLogic.Logic.DbMethods.Query("SELECT idFunction FROM userFunctions WHERE idUser = @p0", loggedIdUser);
            return functions.Rows.Cast<DataRow>().Select(row => row["idFunction"].ToString()).ToList();
        }
    }

    /// <summary>The employees that the user may see (idEmployees, number), read once a request.</summary>
    protected DataTable loggedEmployeeEmployees
    {
        get
        {
            return employeesOfUser ?? (employeesOfUser = TimeTrackLogic.Logic.DbMethods.Query(
                "SELECT e.idEmployee AS idEmployees, e.number FROM userEmployees u JOIN employees e ON e.idEmployee = u.idEmployee WHERE u.idUser = @p0", loggedIdUser));
        }
    }

    /// <summary>The departments (id, parentId, name) and, under them, the employees that the user may see.</summary>
    protected DataTable dtDepartmentsEmployeesTree
    {
        get
        {
            return TimeTrackLogic.Logic.DbMethods.Query("SELECT idDepartment AS id, '' AS parentId, name FROM departments UNION ALL " +
                "SELECT e.idEmployee, e.idDepartment, e.number || ' ' || e.name FROM userEmployees u JOIN employees e ON e.idEmployee = u.idEmployee " +
                "WHERE u.idUser = @p0", loggedIdUser);
        }
    }

    protected void RedirectToLoginN(string messageKey, string returnUrl)
    {
        Response.Redirect("~/Login.aspx?msg=" + HttpUtility.UrlEncode(messageKey) + "&ReturnUrl=" + HttpUtility.UrlEncode(returnUrl));
    }

    /// <summary>
    /// Shows the message in an alert of the type (Warning, Info, Error) when the page arrives; with a url the
    /// browser then goes there.
    /// </summary>
    protected void ShowAlertBox(string message, string type, string url = null)
    {
        string script = "alert(" + HttpUtility.JavaScriptStringEncode(type + ": " + message, true) + ");";
        if (url != null)
        {
            script += "window.location.href = " + HttpUtility.JavaScriptStringEncode(url, true) + ";";
        }
        ClientScript.RegisterStartupScript(GetType(), message, script, true);
    }

    /// <summary>Writes a page-view row.</summary>
    protected void SaveLog(string idUser, string username, string accountId, string url)
    {
        TimeTrackLogic.Logic.DbMethods.Execute("INSERT INTO pageLog (idUser, username, idAccount, url, date) VALUES (@p0, @p1, @p2, @p3, @p4)",
            idUser, username, accountId, url, DateTime.Now);
    }

    /// <summary>Sets the request's UI culture to the language chosen at sign-in (PT, EN, FR or ES).</summary>
    protected void setLanguageFromSelect()
    {
        Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(((string)Session["Language"]).ToLowerInvariant());
    }
}
