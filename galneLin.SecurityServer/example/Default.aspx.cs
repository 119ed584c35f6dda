using System;
using System.Web;
using galneLin.SecurityServer.Web.Common;
using galneLin.SecurityServer.Web.Controls;

namespace galneLin.SecurityServer.Example
{
	/// <summary>
	/// One page for both controls: ?provider=Dummy|BankID|Buypass picks the provider, ?op=sign shows the
	/// SignControl instead of the AuthenticateControl, and the data to sign comes from ?text=... or
	/// ?file=path, with ?mime=, ?desc= and ?xsl=path. Each handler writes what it receives.
	/// </summary>
	public partial class Default : System.Web.UI.Page
	{
		protected AuthenticateControl Authenticate;
		protected SignControl Sign;
		protected System.Web.UI.WebControls.Literal Result;

		protected void Page_Init(object sender, System.EventArgs e)
		{
			var provider = (PkiProvider)Enum.Parse(typeof(PkiProvider), Request.QueryString["provider"] ?? "Dummy", true);
			bool signing = Request.QueryString["op"] == "sign";
			Authenticate.Visible = !signing;
			Sign.Visible = signing;
			Authenticate.PkiProvider = provider;
			Sign.PkiProvider = provider;
			Authenticate.ConfigurationSectionName = Request.QueryString["config"];
			Sign.ConfigurationSectionName = Request.QueryString["config"];

			if (Request.QueryString["text"] != null)
				Sign.UnsignedData.UnsignedStringData = Request.QueryString["text"];
			else if (Request.QueryString["file"] != null)
				Sign.UnsignedData.UnsignedFilePath = Request.QueryString["file"];
			Sign.UnsignedData.UnsignedDataMimeType = Request.QueryString["mime"] ?? "text/plain";
			Sign.UnsignedData.DataDescription = Request.QueryString["desc"] ?? "example";
			Sign.UnsignedData.XslFilePath = Request.QueryString["xsl"];
		}

		protected void Authenticate_Authenticated(object sender, AuthenticatedEventArgs e)
		{
			Write("Authenticated " + e.PkiProvider + ": " + e.AuthenticateResult);
			// The BankID certificate fields have no ToString of their own.
			var bankID = e.AuthenticateResult.BankIDAuthenticateClientResult;
			if (bankID != null)
				foreach (var property in bankID.GetType().GetProperties())
					Write("BankID." + property.Name + " = [" + property.GetValue(bankID, null) + "]");
		}

		protected void Sign_Signing(object sender, SigningEventArgs e)
		{
			Write("Signing " + e.PkiProvider + ": " + e.UnsignedData.DataDescription);
		}

		protected void Sign_Signed(object sender, SignedEventArgs e)
		{
			Write("Signed " + e.PkiProvider + ": " + e.SignResult + "SignResult.SdoXml = [" + e.SignResult.SdoXml + "]");
		}

		protected void Control_Error(object sender, ErrorEventArgs e)
		{
			Write("Error: " + e.Exception.Message);
		}

		private void Write(string text)
		{
			Result.Text += HttpUtility.HtmlEncode(text) + "\n";
		}
	}
}
