/*
 * Hosts the ViewerModel control for the mobile layout and turns its events into page navigation.
 * Each load wires the document title and four navigator buttons into the model, marks signed-in
 * users with their name and security level 1, and points the model at the session's configuration
 * section. InitializeCulture runs before load and applies the culture stored in session. A culture
 * change stores the new name and reloads the same URL so it takes effect. An anonymous submit
 * parks the model and receipt text in session for ConfirmSubmit and the Pdf handler.
 */
using eDocument.Viewer;
using eDocument.Viewer.Controls;
using eDocument.Viewer.Events;
using eDocument.Viewer.Model;
using System;
using System.Web;
using System.Web.UI;

public partial class MobileViewer : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        ViewerModelWireUp();

        if (User.Identity.IsAuthenticated)
        {
            ViewerModel.SubmitUserUsername = User.Identity.Name;
            ViewerModel.SecurityLevel = 1;
        }

        ViewerModel.ConfigurationSectionName = eDocument.ReferenceImplementation.CoreServicgalneLin.CurrentConfigurationSectionName;
    }

    protected override void InitializeCulture()
    {
        base.InitializeCulture();

        // Without a stored culture, the page keeps whatever base.InitializeCulture chose.
        if (Session["culture"] != null)
        {
            UICulture = (string)Session["culture"];
        }
    }


    private void ViewerModelWireUp()
    {
        ViewerModel.ViewerDocumentTitle = DocumentTitle1;
        // The buttons are registered in this order: previous, abort, next, save and exit.
        ViewerModel.AddNavigatorButton(btnMovePrevious);
        ViewerModel.AddNavigatorButton(btnAbort);
        ViewerModel.AddNavigatorButton(btnMoveNext);
        ViewerModel.AddNavigatorButton(btnSaveAndExit);
    }

    /// <summary>
    // If sesjon is lost or authentication id required (for example when answering as Requestee)
    /// </summary>
    protected void ViewerModel_ResumeAuthenticationRequired(object sender, ViewerEventArgs e)
    {
        // The current absolute URL is encoded into ReturnUrl so the login page can redirect back
        // here after sign-in.
        Response.Redirect("LogIn.aspx?ReturnUrl=" + HttpUtility.UrlEncode(Request.Url.AbsoluteUri), false);
    }


    protected void ViewerModel_DelayedSave(object sender, DelayedSaveEventArgs e)
    {
        // DelayedSave=true makes the login page call ViewerModel.Save with the new user name, then
        // follow ReturnUrl to Instances.aspx.
        Response.Redirect("LogIn.aspx?DelayedSave=true&ReturnUrl=Instances.aspx", false);
    }

    protected void ViewerModel_Saved(object sender, ViewerEventArgs e)
    {
        Response.Redirect("Instances.aspx", false);
    }

    protected void ViewerModel_Submitting(object sender, SubmittingEventArgs e)
    {
    }

    protected void ViewerModel_Submitted(object sender, SubmittedEventArgs e)
    {
        if (User.Identity.IsAuthenticated)
        {
            // Passing false avoids Response.End, so the remaining page lifecycle still runs after
            // the redirect is set.
            Response.Redirect("Instances.aspx", false);
        }
        else
        {
            // Lagre modellen:
            Session["model_" + e.eDocumentInstanceID] = e.CoreModel;


            // Feedback må gjøres med en spesiell confirmSubmit.aspx-kvittering siden CoreInstansen ikke er lagret:
            Session["customReceipt"] = e.ReceiptText;
            // The Pdf handler reads model_<instance id> from session when no user is signed in,
            // and ConfirmSubmit displays customReceipt. The template name and reference number are
            // URL-encoded, while the Guid goes in as plain text.
            Response.Redirect($"ConfirmSubmit.aspx?Template={HttpUtility.UrlEncode(e.TemplateName)}&ReferenceNumber={HttpUtility.UrlEncode(e.ReferenceNumber)}&instanceId={e.eDocumentInstanceID}", false);
        }
    }
    protected void ViewerModel_Aborted(object sender, ViewerEventArgs e)
    {
        Response.Redirect("Default.aspx", false);
    }

    protected void ViewerModel_Error(object sender, ViewerErrorEventArgs e)
    {
        // Only the message is URL-encoded. The error code is inserted as it is.
        Response.Redirect(String.Format("Error.aspx?msg={0}&err={1}", HttpUtility.UrlEncode(e.ErrorInformation.Message), e.ErrorInformation.ErrorCode), false);
    }

    protected void ViewerModel_EffectiveUICultureChanged( object sender, SelectedCultureChangedArgs e )
    {
        Session["culture"] = e.Culture.Name;

        Response.Redirect( Request.Url.AbsoluteUri, false );
    }


    protected void ViewerModel_Initialized(object sender, EventArgs e)
    {
    }
    protected void ViewerModel_HigherSecurityLevelRequired(object sender, RequiresHigherSecurityLevelArgs e)
    {
        // The current level prints with the invariant culture when set, and a fixed placeholder
        // text otherwise.
        throw new Exception(string.Format("Krever høyere sikkerhetsnivå. Du har {0}, kreves {1}", e.CurrentSecurityLevel.HasValue ? e.CurrentSecurityLevel.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : "<ikke satt>", e.RequiredSecurityLevel));
    }
}
