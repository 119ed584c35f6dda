using System;
using System.Web.UI;
using eDocument.Core.Services;
using eDocument.ReferenceImplementation;

public partial class Templates : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Service.GetTemplatesResponse resp;
        // CategoryID must parse as a Guid. Exclude counts when present, whatever its value.
        if (!string.IsNullOrEmpty(Request.QueryString["CategoryID"]))
            resp = CoreServicgalneLin.Create().GetTemplates(Guid.Empty, new Guid(Request.QueryString["CategoryID"]), Request.QueryString["Exclude"] != null);
        else
            resp = CoreServicgalneLin.Create().GetTemplates();

        if (resp.IsSuccess)
        {
            GridView1.DataSource = resp.Templates;
            GridView1.DataBind();

            // Null Templates shows a count of 0.
            _lblTemplateCount.Text = Convert.ToString(resp.Templates != null ? resp.Templates.Length : 0);
        }
        else
        {
            Response.Write(String.Format("MSG={0}, ERR={1}", resp.Message, resp.ErrorCode));
        }
    }
}
