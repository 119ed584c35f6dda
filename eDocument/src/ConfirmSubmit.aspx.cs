/*
 * Renders the receipt page shown after a submit. It loads instance metadata for the
 * ReferenceNumber query value into Meta. It then shows the session's customReceipt text if one is
 * set, and the default receipt panel otherwise.
 */
using eDocument.Core.Services;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class ConfirmSubmit : System.Web.UI.Page
{
    protected Service.Instance Meta;

    protected void Page_Load(object sender, EventArgs e)
    {
        var meta = CoreService.Default.GetInstanceMeta(Request.QueryString["ReferenceNumber"]);
        if (!meta.IsSuccess)
            Response.Write(meta.Message);

        Meta = meta.Instance;

        string customReceiptText = Session["customReceipt"] as string;
        // Exactly one of the two panels is visible. A null or empty session value selects the
        // default receipt.
        if (!string.IsNullOrEmpty(customReceiptText))
        {
            panelCustomReceipt.Visible = true;
            panelDefaultReceipt.Visible = false;
            lblCustomReceipt.Text = customReceiptText;
        }
        else
        {
            panelCustomReceipt.Visible = false;
            panelDefaultReceipt.Visible = true;
        }

    }
}
