/*
 * Master page for the reference pages. Its load handler does nothing.
 */
namespace eDocument.ReferenceImplementation
{
    public partial class Master : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}
