using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;
using System.Text;
using System.Xml;
using System.Configuration;
using log4net;
using galneLin.SecurityServer.Providers;
using galneLin.SecurityServer.Providers.BankID;

namespace galneLin.SecurityServer.Web.Controls.Screens.BankID
{
	/// <summary>
	/// Base class for BankID related screens.
	/// </summary>
	internal abstract class Screen : galneLin.SecurityServer.Web.Controls.Screens.Screen
	{
		#region fields

		private static readonly ILog _log = LogManager.GetLogger(typeof(Screen).FullName);

		#endregion

		/// <summary>
		/// Gets or sets the BankID sessionId
		/// </summary>
		protected abstract string Sid { get; set; }

		/// <summary>
		/// Gets or sets the BankID step
		/// </summary>
		protected abstract string BankIDStep { get; set; }

		/// <summary>
		/// True or false whether this is a postback
		/// </summary>
		public abstract bool IsPostback { get; set; }

		/// <summary>
		/// True or false whether the screen is completed
		/// </summary>
		public abstract bool IsCompleted { get; set; }

		/// <summary>
		/// Gets the BankID operation
		/// </summary>
		/// <returns></returns>
		protected abstract string GetOperation();

		/// <summary>
		/// Constructor. Calls the base constructor.
		/// </summary>
		/// <param name="control"></param>
		protected Screen(Control control) : base(control)
		{
		}


		/// <summary>
		/// Inserts the applet used in loading BankID client
		/// </summary>
		protected void LoadDetectorApplet()
		{
			// The capacity is only a starting size; the builder grows as markup is appended.
			StringBuilder appletMarkup = new StringBuilder(10);

            appletMarkup.Append("<APPLET \n\tCODE=\"no.bbs.detector.Detector\" \n\tCODEBASE=\"");
			appletMarkup.Append(Providers.BankID.Facade.GetInstance(this.control.ConfigurationSectionName).Config.BankID.DetectorAppletCodeBase);
            appletMarkup.Append("\" \n\tNAME=\"DetectorApplet\" \n\tHEIGHT=\"1\" \n\tWIDTH=\"1\" \n\tMAYSCRIPT=\"MAYSCRIPT\">");
            appletMarkup.Append("\n\t<PARAM name=\"serverURL\" value=\"");
			// The url is encoded because it goes inside an HTML attribute and may hold '&' or
			// quotes.
			appletMarkup.Append(HttpUtility.HtmlAttributeEncode(Control.GetCurrentUrl()));
			appletMarkup.Append("\"/>\n\t");
			// Inside APPLET this text is shown only by browsers that cannot run the applet.
			appletMarkup.Append(this.control.InstallJavaVirtualMachineText);
			appletMarkup.Append("\n</APPLET>");

			_log.DebugFormat("detector applet:\n{0}", appletMarkup);

            Controls.Add(new LiteralControl(appletMarkup.ToString()));
			// The state is advanced after the markup is added, so the next request loads the
			// client applet.
			IsPostback = true;
			BankIDStep = "loadClientApplet";
		}

		/// <summary>
		/// Inserts the applet used in signing and/or identification using BankID
		/// </summary>
		protected void LoadClientApplet()
		{
			GetTagRequest request = new GetTagRequest();
			// These come back from the detector applet in the query string; see
			// QueryStringContainsJavaVersionAndOs.
			request.JavaVersion = Page.Request.QueryString["javaversion"];
			request.OS = Page.Request.QueryString["os"];
			request.NextUrl = Control.GetCurrentUrl();
			request.Action = GetOperation();
			request.Client = "NC"; // Norwegian, not to be localized
			request.Token = "roaming";
			request.UserAgent = HttpContext.Current.Request.UserAgent;
			request.Url = Screen.GetBankIdServerUrl();
			// A fresh sid per attempt keeps the server-side session data of separate attempts
			// apart.
			Sid = Guid.NewGuid().ToString();
			request.Sid = Sid;
			// The sid and section name are sent as cookies that scripts can read, so the handler
			// request can find the same session and configuration.
			SetSidCookie(Sid);
			SetConfigurationSectionNameCookie();
			// A zero width or height on the control falls back to 400 pixels.
			request.Height = ((int)this.control.Height.Value != 0 ? (int)this.control.Height.Value : 400);
			request.Width = ((int)this.control.Width.Value != 0 ? (int)this.control.Width.Value : 400);

			LiteralControl tag = new LiteralControl();
			tag.Text = Facade.GetInstance(this.control.ConfigurationSectionName).GetTag(request);
			Controls.Add(tag);
			IsCompleted = false;
			IsPostback = false;
			// After the tag is rendered the flow waits for the BankID server result.
			BankIDStep = "getResult";

			// store next url in current session
			Providers.BankID.Server.SessionData session = Providers.BankID.Server.SessionData.GetInstance(Sid, false);
			session.NextUrl = request.NextUrl;
		}


		#region protected helper methods

		/// <summary>
		/// Reads the url to the BankID server handler from 
		/// the Request object or the web.config.
		/// </summary>
		internal static string GetBankIdServerUrl()
		{
			_log.Debug("GetBankIdServerUrl() start");

			// cache the url in the session, as it holds the request's scheme, host and session modifier
			string url = HttpContext.Current.Session["bidhandlerpath"] as string;
			if (!string.IsNullOrEmpty(url))
			{
				_log.DebugFormat("\tReturning handlerUrl from cache: {0}", url);
				return url;
			}

			_log.Debug("\tHandlerUrl not found in cache. Checking web.config.");

			// read web.config
			System.Configuration.Configuration config = WebConfigurationManager.OpenWebConfiguration(HttpContext.Current.Request.ApplicationPath);

            // 1. check under system.web/httpHandlers
			HttpHandlersSection handlersSection = (HttpHandlersSection)config.GetSection("system.web/httpHandlers");
            string handlerPath = null;

			if (handlersSection != null)
			{
				foreach (HttpHandlerAction action in handlersSection.Handlers)
				{
					// The type must match this exact string after trimming; a different spacing or
					// assembly qualifier is not found.
					if (action.Type.Trim() == "galneLin.SecurityServer.Providers.BankID.Server.Handler,galneLin.SecurityServer")
					{
						handlerPath = action.Path;
						break;
					}
				}
			}
			else
			{
				_log.Debug("\tNo system.web/httpHandlers section in web.config.");
			}

			// 2. check under system.webServer/handlers for iis7
			if (handlerPath == null)
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(config.FilePath);
				string xpath = string.Format("//system.webServer/handlers/add[@type='{0}']/@path", "galneLin.SecurityServer.Providers.BankID.Server.Handler,galneLin.SecurityServer");
				XmlNode node = doc.SelectSingleNode(xpath);
				if (node != null)
				{
					handlerPath = node.InnerText;
					_log.DebugFormat("\tFound handler with path '{0}' under system.webServer/handlers", handlerPath);
				}
			}
			else
			{
				_log.DebugFormat("\tFound handler with path '{0}' under system.web/httpHandlers", handlerPath);
			}

			if (handlerPath == null)
				throw new ConfigurationErrorsException("Missing HTTP handler registration for galneLin.SecurityServer.Providers.BankID.Server.Handler.");

			string relativePath = HttpContext.Current.Request.ApplicationPath;
			// A root application gives "/", which is dropped so the path does not get a double
			// slash.
			if (relativePath == "/")
				relativePath = string.Empty;

			// Built from scheme, host and port, so a non-default port in the request is carried
			// into the url.
			Uri u = new Uri(HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Authority + relativePath + "/" + handlerPath);
			url = u.ToString().Replace(u.AbsolutePath, HttpContext.Current.Response.ApplyAppPathModifier(u.AbsolutePath));
			HttpContext.Current.Session["bidhandlerpath"] = url;

			_log.DebugFormat("\tReturning handlerUrl: {0}", url);
			_log.Debug("GetBankIdServerUrl() end");
			return url;
		}

		private static void SetSidCookie(string sid)
		{
			HttpCookie cookie = new HttpCookie("___sswcsbacssid");
			cookie.HttpOnly = false;
			cookie.Value = sid;
			HttpContext.Current.Response.Cookies.Add(cookie);
			_log.Debug(string.Format("Setting sid cookie = {0}", sid));
		}

		private void SetConfigurationSectionNameCookie()
		{
			HttpCookie cookie = new HttpCookie("___sswcsbacscfgnm");
			cookie.HttpOnly = false;
			cookie.Value = this.control.ConfigurationSectionName;
			HttpContext.Current.Response.Cookies.Add(cookie);
			_log.Debug(string.Format("Setting configurationSectionName cookie = {0}", this.control.ConfigurationSectionName));
		}


		/// <summary>
		/// Returns true if the BankID server has completed, false if not
		/// </summary>
		/// <returns></returns>
		protected bool IsBankIDServerCompleted()
		{
			bool isBankIDServerCompleted = false;

			// With no sid yet the flow has not started, so it counts as not completed.
			if (!String.IsNullOrEmpty(Sid))
			{
				// check if bankid server has completed
				isBankIDServerCompleted = Providers.BankID.Server.SessionData.GetInstance(Sid, true).IsCompleted;
			}

			return isBankIDServerCompleted;
		}
		#endregion

		#region private methods
		/// <summary>
		/// Returns whether or not a querystring is present
		/// </summary>
		/// <returns></returns>
		protected bool QueryStringContainsJavaVersionAndOs()
		{
			// Both values must be present; they mark the return from the detector applet.
			return (Page.Request.QueryString["os"] != null) && (Page.Request.QueryString["javaversion"] != null);
		}
		#endregion
	}
}
