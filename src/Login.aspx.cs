using System;
using System.Data;
using System.Web.UI.WebControls;
using time.track.logic;
using time.track.logic.Resources.Localization;

/// <summary>
/// Stand-in for the portal's sign-in, which is not rebuilt here: a user name found in the database signs in,
/// with no password. It puts the user's TimeTrackLogic and the chosen language in Session, then goes back to
/// the page that sent the user here.
/// </summary>
public class LoginPage : System.Web.UI.Page
{
    protected Label lblMessage;
    protected Label lblUser;
    protected TextBox txtUser;
    protected Label lblLanguage;
    protected DropDownList ddlLanguage;
    protected Button btnSignIn;

    protected void Page_Load(object sender, EventArgs e)
    {
        lblUser.Text = Resx.UserName;
        lblLanguage.Text = Resx.Language;
        btnSignIn.Text = Resx.SignIn;
        if (!IsPostBack && Request.QueryString["msg"] != null)
        {
            lblMessage.Text = Resx.ResourceManager.GetString(Request.QueryString["msg"]);
        }
    }

    protected void btnSignIn_Click(object sender, EventArgs e)
    {
        Logic logic = new Logic();
        DataTable user = logic.DbMethods.Query("SELECT * FROM users WHERE username = @p0", txtUser.Text);
        if (user == null || user.Rows.Count == 0)
        {
            lblMessage.Text = Resx.UnknownUser;
            return;
        }
        DataRow row = user.Rows[0];
        Session["TimeTrackLogic"] = new TimeTrackLogic
        {
            Logic = logic,
            BrandConfig = new BrandConfig(),
            IdUser = row["idUser"].ToString(),
            Username = row["username"].ToString(),
            AccountID = row["idAccount"].ToString(),
            IdEmployee = row["idEmployee"].ToString(),
            OnlyIsData = Convert.ToBoolean(row["onlyOwnData"])
        };
        Session["Language"] = ddlLanguage.SelectedValue;
        Response.Redirect(Request.QueryString["ReturnUrl"] ?? "~/RelativesMapsMonthWorkResume.aspx");
    }
}
