/*
 * Drives the start page. On first load it fills a drop-down with every eDocument Config section in
 * web.config, sorted by section name, and preselects the section that CoreServicgalneLin holds for
 * this session. Picking another entry stores it as the session's configuration, which all later
 * CoreService calls in that session use. The page also handles logout, downloads the user's stored
 * submit data as JSON, and deletes that data before sending the user to the login page.
 */
using System;
using System.Configuration;
using System.Web.UI;
using eDocument.Core.Services;
using eDocument.Viewer.Model;
using eDocument.ReferenceImplementation;
using System.Linq;
using System.Web.Configuration;

public partial class _Default : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            var configuration = WebConfigurationManager.OpenWebConfiguration(Request.ApplicationPath);
            var allSections = configuration.Sections;
            var eDocumentConfigSections = allSections.OfType<Config>();
            var count = eDocumentConfigSections.Count();

            // With no Config sections the list stays empty. With exactly one section it is filled
            // but disabled, since there is nothing to choose between.
            if (count > 0)
            {
                foreach (var section in eDocumentConfigSections.OrderBy(handler => handler.SectionInformation.Name))
                {
                    var item = new System.Web.UI.WebControls.ListItem(section.SectionInformation.SectionName);
                    ddlSelectConfiguration.Items.Add(item);

                    // Matches on the full SectionName, the same kind of value the
                    // CurrentConfigurationSectionName getter stores when it falls back to the
                    // first section.
                    if (item.Text == CoreServicgalneLin.CurrentConfigurationSectionName) item.Selected = true;
                }
            }

            ddlSelectConfiguration.Enabled = count > 1;
        }
    }

    protected void LoginStatus1_LoggedOut(object sender, EventArgs e)
    {
        ViewerModel.Clear();
    }

    protected void ddlSelectConfiguration_OnSelectedIndexChanged(object sender, EventArgs e)
    {
        CoreServicgalneLin.CurrentConfigurationSectionName = ddlSelectConfiguration.SelectedValue;
    }

    protected void lnkProfileData_OnClick(object sender, EventArgs e)
    {
        CoreService core = CoreServicgalneLin.Create();
        var res = core.GetSubmitUserData(User.Identity.Name, null);
        if (!res.IsSuccess) throw new Exception(res.Message);

        Response.ContentType = "application/json";
        // The file name joins the user name and the current tick count, giving a shape like
        // user-<ticks>.txt, so repeated downloads get distinct names.
        Response.AppendHeader("Content-Disposition", $"attachment; filename={User.Identity.Name}-{DateTime.Now.Ticks}.txt");
        Response.Write(res.Json);
        Response.End();
    }

    protected void lnkDeleteProfile_OnClick(object sender, EventArgs e)
    {
        CoreService core = CoreServicgalneLin.Create();
        var res = core.DeleteSubmitUserData(User.Identity.Name, null);
        if (!res.IsSuccess) throw new Exception(res.Message);

        // Passing false skips Response.End, so the request completes normally after the redirect
        // header is set.
        Response.Redirect("~/LogIn.aspx", false);
    }
}
