namespace eDocument.ReferenceImplementation
{
    public partial class Master
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder main;
    }
}
