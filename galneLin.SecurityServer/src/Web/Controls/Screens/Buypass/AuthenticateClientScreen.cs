/*
 * Runs a Buypass authentication over two requests, using a session flag to tell them apart. The
 * first request asks the Buypass Service for client applet markup, renders it as a literal and
 * keeps the returned session collection string in session. The applet's ok and failed URLs append
 * bp=1 or bp=0 to the current URL. The next request clears the flags, reads bp, and either sends
 * the stored session collection to Service.Authenticate or reports a smart card contact failure;
 * OnAuthenticated is raised in both cases.
 */
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using galneLin.SecurityServer.Providers.Buypass;
using galneLin.SecurityServer.Web.Common;

namespace galneLin.SecurityServer.Web.Controls.Screens.Buypass
{
    internal class AuthenticateClientScreen : Screen
    {
        /// <summary>
        /// Session-backed, so it persists across requests; unset reads as false, which makes the
        /// first request serve the applet.
        /// </summary>
        public bool IsPostback
        {
            get
            {
                object obj = this.Page.Session["____buypassauthenticateispostback"];
                if (obj == null)
                {
                    return false;
                }
                return Convert.ToBoolean(obj);
            }
            set
            {
                this.Page.Session["____buypassauthenticateispostback"] = value;
            }
        }

        public bool IsCompleted
        {
            get
            {
                object obj = this.Page.Session["____buypassauthenticateiscompleted"];
                if (obj == null)
                {
                    return false;
                }
                return Convert.ToBoolean(obj);
            }
            set
            {
                this.Page.Session["____buypassauthenticateiscompleted"] = value;
            }
        }

        /// <summary>
        /// Returned together with the applet and passed back unchanged to Service.Authenticate;
        /// null when nothing is stored.
        /// </summary>
        private string SessionCollection
        {
            get
            {
                return (string)System.Web.HttpContext.Current.Session["____buypasssessioncollection"];
            }
            set
            {
                System.Web.HttpContext.Current.Session["____buypasssessioncollection"] = value;
            }
        }
        
        public AuthenticateClientScreen(Control control) : base(control) { }
		
		protected override void CreateChildControls()
		{
		    try
		    {

                if (control.IsExceptionoccurred)
                    return;

				this.Controls.Clear();

                // Any request after the applet was served counts as the return, whatever the query
                // string holds.
                if (!IsPostback)
                {
                    IsPostback = true;
                    IsCompleted = false;
                    GetClientApplet();
                }
                else
                {
                    // Flags are cleared before authenticating, so the following request serves a
                    // fresh applet even if Authenticate throws.
                    Reset();
                    Authenticate();
                }


		    }
            catch (Exception ex)
            {
		        Reset();
		        control.RegisterException(ex);
		    }
		}

        private void GetClientApplet()
        {
            ClientAppletRequest request = new ClientAppletRequest();
            request.AppletType = AppletType.Authenticate;
            // Width.Value is a double, and Convert.ToInt32 rounds halves to even: 300.5 gives 300
            // and 301.5 gives 302.
            request.Width = Convert.ToInt32(control.Width.Value);
            request.Height = Convert.ToInt32(control.Height.Value);
            request.OkUrl = new Uri(Control.GetCurrentUrl(true) + "bp=1");
            request.FailedUrl = new Uri(Control.GetCurrentUrl(true) + "bp=0");


            Service svc = new Service(control.ConfigurationSectionName);
            ClientAppletResult result = svc.GetClientApplet(request);
            
            LiteralControl jscript = new LiteralControl();
                
            jscript.Text = result.ClientApplet;

            this.Controls.Add(jscript);

            this.SessionCollection = result.SessionCollection;
        }

        private void Authenticate()
        {
            Common.AuthenticatedEventArgs e = new Common.AuthenticatedEventArgs();

            // Convert.ToInt32 turns a missing bp into 0, so no parameter means failure. bp=1 or
            // any other non-zero number gives true, and non-numeric text throws FormatException
            // into the catch.
            bool isSuccess = Convert.ToBoolean(Convert.ToInt32(this.Page.Request.QueryString["bp"]));
            
            if(isSuccess)
            {
                AuthenticateRequest request = new AuthenticateRequest();
                request.SessionCollection = this.SessionCollection;
                
                Service svc = new Service(control.ConfigurationSectionName);
                AuthenticateResult result = svc.Authenticate(request);

                //common residents
                e.AuthenticateResult = new galneLin.SecurityServer.Web.Services.Model.AuthenticateResult();
                e.AuthenticateResult.DetailedResultCode = result.ResultCode.ToString();
                e.AuthenticateResult.Message = String.Empty;
                e.AuthenticateResult.RequestID = System.Guid.NewGuid();
                // A fresh GUID, since this flow has no sid from which to derive a result id.
                e.AuthenticateResult.ResultID = System.Guid.NewGuid();
                e.AuthenticateResult.ResultReturnedOn = System.DateTime.Now;
                e.PkiProvider = PkiProvider.Buypass;
                e.AuthenticateResult.IsSuccess = result.IsSuccess;
                e.AuthenticateResult.IsTimeout = result.IsTimeout;
                e.AuthenticateResult.IsUserAborted = result.IsAbort;
                
                //buypass
                e.AuthenticateResult.BuypassAuthenticateClientResult = new galneLin.SecurityServer.Web.Services.Model.Buypass.AuthenticateResult();
                e.AuthenticateResult.BuypassAuthenticateClientResult.ResultCode = result.ResultCode;
				// Replaces the value set above with the invariant-culture form, so the text does
				// not depend on the current culture.
				e.AuthenticateResult.DetailedResultCode = result.ResultCode.ToString(CultureInfo.InvariantCulture);

                if(result.IsSuccess)
                {
                    //common resiendts
                    e.AuthenticateResult.AuthenticatedUser = new galneLin.SecurityServer.Web.Services.Model.AuthenticatedUser();
                    e.AuthenticateResult.AuthenticatedUser.Firstname = result.FirstName;
                    e.AuthenticateResult.AuthenticatedUser.Lastname = result.LastName;
                    e.AuthenticateResult.AuthenticatedUser.SecurityLevel = SecurityLevels.PersonHoy;
                    e.AuthenticateResult.AuthenticatedUser.SocialSecurityNumber = result.SocialSecurityNumber;
                    e.AuthenticateResult.AuthenticatedUser.Username = result.SocialSecurityNumber;
                    e.AuthenticateResult.ResultCode = "0";

                    //buypass
                    e.AuthenticateResult.BuypassAuthenticateClientResult.CertificateAuthorityDistinguishedName = result.CertificateAuthorityDistinguishedName;
                    e.AuthenticateResult.BuypassAuthenticateClientResult.CommonName = result.CommonName;
                    e.AuthenticateResult.BuypassAuthenticateClientResult.Serial = result.Serial;
                }

                else
                {
                    e.AuthenticateResult.ResultCode = "-1";
                    // On failure, the service's error text becomes the message.
                    e.AuthenticateResult.Message = result.ErrorMessage;
                }

                this.OnAuthenticated(e);
            }

            else
            {
                //common residents
                e.AuthenticateResult = new galneLin.SecurityServer.Web.Services.Model.AuthenticateResult();
                // bp was 0 or missing, so no service call is made and the result is built here as
                // a smart card contact failure.
                e.AuthenticateResult.Message = "Failed to establish contact with smartcard/smartcardreader";
                e.AuthenticateResult.RequestID = System.Guid.NewGuid();
                e.AuthenticateResult.ResultID = System.Guid.NewGuid();
                e.AuthenticateResult.ResultReturnedOn = System.DateTime.Now;
                e.PkiProvider = PkiProvider.Buypass;
                e.AuthenticateResult.IsSuccess = false;
                e.AuthenticateResult.IsTimeout = false;
                e.AuthenticateResult.IsUserAborted = false;
                e.AuthenticateResult.BuypassAuthenticateClientResult = new galneLin.SecurityServer.Web.Services.Model.Buypass.AuthenticateResult();
                e.AuthenticateResult.BuypassAuthenticateClientResult.FailedToEstablishSmartCardContact = true;


                e.AuthenticateResult.ResultCode = "-1";
                // Holds the numeric enum value as text.
                e.AuthenticateResult.DetailedResultCode = ((int)ClientResult.FailedToEstablishSmartCardContact).ToString();

                this.OnAuthenticated(e);
            }

        }

        /// <summary>
        /// Both flags false makes the next request serve the applet again.
        /// </summary>
        private void Reset()
        {
            IsPostback = false;
            IsCompleted = false;
        }
   }
}
