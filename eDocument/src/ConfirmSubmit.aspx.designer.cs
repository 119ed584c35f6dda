public partial class ConfirmSubmit
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Panel panelDefaultReceipt;
    protected global::System.Web.UI.WebControls.Literal Literal1;
    protected global::System.Web.UI.WebControls.Literal Literal2;
    protected global::System.Web.UI.WebControls.Panel panelCustomReceipt;
    protected global::System.Web.UI.WebControls.Label lblCustomReceipt;
    protected global::System.Web.UI.WebControls.HyperLink lnkMainPage;
}
