/*
 * Backs the error page. Its load handler does nothing.
 */
using System;

public partial class Error : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
