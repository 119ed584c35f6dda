/*
 * Lists the signed-in user's saved and submitted instances in two grids, and lets either grid
 * delete a row. getData fills the two response fields, and bindControls must run after it because
 * it reads them. Both run only on first load and again after a successful delete. The fields are
 * not kept across postbacks, so a delete refetches both lists instead of reusing earlier results.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using eDocument.Core.Services;
using eDocument.ReferenceImplementation;

public partial class Instances : System.Web.UI.Page
{
    private Service.GetInstancesResponse savedResponse;
    private Service.GetInstancesResponse submittedResponse;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            getData();
            bindControls();
        }
    }

    /// <summary>
    /// Get all Instances the user have saved or submitted. 
    /// </summary>
    private void getData()
    {
        var core = CoreServicgalneLin.Create();
        savedResponse = core.GetSavedInstances(User.Identity.Name);
        submittedResponse = core.GetSubmittedInstances(User.Identity.Name);
    }

    /// <summary>
    /// Load the gridview with proper DataSource
    /// </summary>
    private void bindControls()
    {
        if (savedResponse.IsSuccess)
        {
            gwSaved.DataSource = savedResponse.Instances;
            gwSaved.DataBind();
        }
        else
        {
            // A failed lookup writes its message and error code into the response. It does not
            // stop the other grid from binding.
            Response.Write(String.Format("MSG={0}, ERR={1}", savedResponse.Message, savedResponse.ErrorCode));
        }
        if (submittedResponse.IsSuccess)
        {
            gwSubmitted.DataSource = submittedResponse.Instances;
            gwSubmitted.DataBind();
        }
        else
        {
            Response.Write(String.Format("MSG={0}, ERR={1}", submittedResponse.Message, submittedResponse.ErrorCode));
        }
    }

    protected void gwSaved_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        // CommandArgument must hold the row's instance id as Guid text. Any other text makes the
        // Guid constructor throw.
        if (e.CommandName == "Del")
            DeleteInstance(new Guid(e.CommandArgument.ToString()));
    }

    protected void gwSubmitted_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        if (e.CommandName == "Del")
            DeleteInstance(new Guid(e.CommandArgument.ToString()));
    }

    private void DeleteInstance(Guid instanceID)
    {
        Service.DeleteInstanceResponse res = CoreServicgalneLin.Create().DeleteInstance(instanceID, User.Identity.Name, Guid.Empty);

        // After a successful delete both lists are fetched and bound again, so the deleted row
        // disappears from whichever grid held it.
        if (res.IsSuccess)
        {
            getData();
            bindControls();
        }
        else
            Response.Write(res.Message);
    }
}
