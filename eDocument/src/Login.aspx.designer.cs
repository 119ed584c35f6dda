public partial class LogIn
{
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.HyperLink lnkMainPage;
    protected global::System.Web.UI.WebControls.Login Login1;
}
