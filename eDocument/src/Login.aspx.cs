using System;
using System.Web.UI.WebControls;
using eDocument.Viewer.Model;

public partial class LogIn : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }
    protected void Login1_Authenticate(object sender, AuthenticateEventArgs e)
    {
        // Checks the name and password against the credentials section of the forms authentication
        // configuration.
        e.Authenticated = System.Web.Security.FormsAuthentication.Authenticate(Login1.UserName, Login1.Password);
    }
    protected void Login1_LoggedIn(object sender, EventArgs e)
    {
        // Hvis brukeren følte nødvendig å fylle ut skjemaet uten å logge inn, må vi her lagre opp skjemaet.
        if (Request.QueryString["DelayedSave"] != null)
        {
            // DelayedSave is set by the viewers' DelayedSave redirect. The pending form is saved
            // under the name that just logged in.
            ViewerModel.Save(Login1.UserName);
        }

        // Opprinnelig url?
        if (Request.QueryString["ReturnUrl"] != null)
        {
            Response.Redirect(Request.QueryString["ReturnUrl"], false);
        }
    }
}
