/*
 * Lists in a grid the instances whose workflow status matches the string innsendt, using the
 * session's configuration section. On failure only the service message is written out.
 */
using eDocument.Core.Services;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace eDocument.ReferenceImplementation.Workflow
{
    public partial class Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            var resp = CoreServicgalneLin.Create().GetInstancesByWorkflowStatus("innsendt");
            if (resp.IsSuccess)
            {
                grid.DataSource = resp.Instances;
                grid.DataBind();
            }
            else
            {
                Response.Write(resp.Message);
            }
        }
    }
}
