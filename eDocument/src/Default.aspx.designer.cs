public partial class _Default
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.DropDownList ddlSelectConfiguration;
    protected global::System.Web.UI.WebControls.LoginView LoginView1;
    protected global::System.Web.UI.WebControls.LoginStatus LoginStatus1;
    protected global::System.Web.UI.WebControls.HyperLink lnkTemplates;
    protected global::System.Web.UI.WebControls.HyperLink lnkCategories;
    protected global::System.Web.UI.WebControls.LoginView LoginView2;
}
