/*
 * Shows every category from the session's core service in a grid. A failed lookup is logged and
 * then raised as an ApplicationException, so the grid is not bound.
 */
using System;
using System.Web.UI;
using eDocument.Core.Services;
using eDocument.ReferenceImplementation;

namespace eDocument.ReferenceImplementation
{
    public partial class Categories : System.Web.UI.Page
    {
        private static readonly Common.Logging.ILog _log = Common.Logging.LogManager.GetLogger(typeof(Categories).FullName);

        protected void Page_Load(object sender, EventArgs e)
        {
            var resp = CoreServicgalneLin.Create().GetCategories();
            if (resp.IsSuccess)
            {
                gridCategories.DataSource = resp.Categories;
                gridCategories.DataBind();
            }
            else
            {
                _log.ErrorFormat("Failed to get categories: {0}", resp.Message);
                // The unhandled exception reaches Global.Application_Error, which logs it again as
                // an unhandled error.
                throw new ApplicationException(resp.Message);
            }
        }
    }
}
