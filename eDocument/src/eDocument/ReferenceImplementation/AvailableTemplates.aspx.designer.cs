namespace eDocument.ReferenceImplementation
{
    public partial class Categories
    {
        protected global::System.Web.UI.WebControls.Literal Literal1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.HyperLink lnkMainPage;
        protected global::System.Web.UI.WebControls.GridView gridCategories;
    }
}
