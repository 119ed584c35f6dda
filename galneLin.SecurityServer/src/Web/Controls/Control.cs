using System;
using System.Web;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using log4net;
using galneLin.SecurityServer.Web.Controls.Designers;

namespace galneLin.SecurityServer.Web.Controls
{
	/// <summary>
	/// Base class for galneLin Security Server controls.
	/// </summary>
	public abstract class Control : System.Web.UI.WebControls.WebControl, INamingContainer
	{
		#region fields
		internal const string DefaultConfigurationSectionName = "SecurityServer";

		private string installJVMText;

		private static ILog log = LogManager.GetLogger(typeof(Control).FullName);

		#endregion

		/// <summary>
		/// True or false whether things has been initialized
		/// </summary>
		/// <remarks>
		/// Should be implemented by the descendant class by setting and getting a
		/// Session variable or similar in order to know whether things has been
		/// initialized.
		/// </remarks>
		[Browsable(false)]
		protected abstract bool IsInitialized { get; set; }

		/// <summary>
		/// True or false whether the control is completed (that is, when user is authenticated and/or document is signed and all is completed).
		/// </summary>
		/// <remarks>
		/// Should be implemented by the descendant class by setting and getting a
		/// Session variable or similar in order to know whether things has been
		/// initialized.
		/// </remarks>
		[Browsable(false)]
		public abstract bool IsControlCompleted { get; set; }

		/// <summary>
		/// Raised whenever a serious error occurs.
		/// </summary>
		[Category("galneLin SecurityServer")]
		[Description("The Error event is raised when a serious error is returned by or caused by an invocation to the Security Server. E.g. when the Security Server cannot contact the underlying PKI services such as the BankID Common Operational Infrastructure or Telenor Mobil Secure Server.")]
		public event EventHandler<Web.Common.ErrorEventArgs> Error;

		/// <summary>
		/// Raises the Error event.
		/// </summary>
		/// <param name="e">A Web.Common.ErrorEventArgs containing the exception.</param>
		private void OnError(Web.Common.ErrorEventArgs e)
		{
			// Without any Error subscriber the exception is rethrown wrapped, so a serious error
			// never passes silently.
			if (Error != null)
			{
				try
				{
					Error(this, e);
				}
				catch (System.Threading.ThreadAbortException threadAbortEx)
				{
					// A redirect that ends the response aborts the thread; wrapping it here gives
					// a message pointing at Response.Redirect with endResponse false.
					throw new System.Exception("A ThreadAbortException occurred as a result to the Control.Error event. If you perform a redirect in your eventhandler, verify that you do so without ending the response (e.g. Response.Redirect(\"Page.aspx\", false)).", threadAbortEx);
				}
				catch (System.Exception ex)
				{
					throw new System.Exception("An error occurred in your Error event handler: " + ex.Message, ex);					
				}

			}
			else
			{
				// Reached only when no Error handler is attached; the original exception is kept
				// as the inner exception.
				throw new System.Exception(e.Exception.Message, e.Exception);
			}
		}

		#region Public properties
		private galneLin.SecurityServer.Web.Common.PkiProvider _pkiProvider;
		private string _configurationSectionName;

		/// <summary>
		/// Gets or sets the PKI provider to user for signing and/or authenticating.
		/// This parameter is optional and need only be set if you want to limit the set of PKI providers available to the user.
		/// </summary>
		[Category("galneLin Security Server")]
		[Description("The pki provider to use. Set to undefined if all should be available to user.")]
		[Browsable(true)]
		public Web.Common.PkiProvider PkiProvider
		{
			get { return _pkiProvider; }
			set { _pkiProvider = value; }
		}

		/// <summary>
		/// Gets or sets the name of the configuration section to read config from.
		/// Setting this property to null or an empty string will use the default configuration section.
		/// The default configuration section is 'SecurityServer'.
		/// </summary>
		[Browsable(true)]
		[Description("The name of the configuration section to read config from. The default value is 'SecurityServer'.")]
		[Category("galneLin Security Server")]
		public string ConfigurationSectionName
		{
			get { return _configurationSectionName; }
			set { _configurationSectionName = value; }
		}

		/// <summary>
		/// The destination url (the url that the user tried to access before being asked to authenticate himself/herself).
		/// </summary>
		[Category("galneLin Security Server")]
		[Browsable(false)]
		[Description("The destination url (the url that the user tried to access before being asked to authenticate himself/herself).")]
		public Uri DestinationUrl
		{
			get
			{
				// The destination url lives in the session, so it survives postbacks and is shared
				// by every control in the same session that reads this key.
				object url = HttpContext.Current.Session["_____pkiserverauthenticatecontroldestinationurl"];

				if (url != null)
					return (Uri)url;
				else
					return null;
			}
			set
			{
				HttpContext.Current.Session["_____pkiserverauthenticatecontroldestinationurl"] = value;
			}
		}

		internal bool IsExceptionoccurred
		{
			get
			{
				// Set only by RegisterException; once true, CreateChildControls skips rebuilding
				// and event wiring for the rest of this instance's life.
				return isExceptionoccurred;
			}
		}

		/// <summary>
		/// The text to display if Java Virtual Machine needs to be installed on client computer.<br />
		/// Defaults to the html: Du må installere Java på maskinen din. &lt;a href='http://jdl.sun.com/webapps/getjava/BrowserRedirect?locale=en&amp;host=java.com'&gt;Java kan lastes ned herfra.&lt;/a&gt;  
		/// </summary>
		[Description("The text to display if the user needs to install the Java Virtual Machine.")]
		[Category("galneLin Security Server")]
		[Browsable(true)]
		public string InstallJavaVirtualMachineText
		{
			get
			{
				// Null and empty both fall back to the default text, so assigning an empty string
				// cannot blank out the message.
				if (installJVMText != null && installJVMText.Length != 0)
					return installJVMText;
				else
					return "Du må installere Java på maskinen din. <a href='http://jdl.sun.com/webapps/getjava/BrowserRedirect?locale=en&host=java.com'>Java kan lastes ned herfra.</a>";
			}
			set
			{
				installJVMText = value;
			}
		}

		#endregion
		#region Internals

		[Browsable(false)]
		internal Screens.Screen CurrentScreen
		{
			get { return _currentScreen; }
		}
		
		internal void SetCurrentScreen(Screens.Screen currentScreen)
		{
			_currentScreen = currentScreen;
		}

		#endregion
		#region Controls.Control implementation

		protected override void CreateChildControls()
		{
			// Disables caching so each step of the authentication flow is fetched fresh rather
			// than replayed from cache.
			HttpContext.Current.Response.Cache.SetCacheability(HttpCacheability.NoCache);

			try
			{
				if (!IsExceptionoccurred)
				{
                    
					// Clearing before rebuilding keeps screens from being added twice when child
					// controls are recreated.
					Controls.Clear();
					
					if (!IsInitialized)
					{
                        // IsInitialized is backed by the session in descendants, so this marks the
                        // flow as started for later requests too.
                        IsInitialized = true;
					}
				}
			}
			catch (System.Exception ex)
			{
				// Exceptions here are not rethrown directly; RegisterException logs, resets and
				// raises Error, which rethrows if nobody handles it.
				RegisterException(ex);
			}
		}

		#endregion
		#region Public/protected methods

		/// <summary>
		/// Discards the CurrentDocument and renders the control again.
		/// </summary>
		/// <remarks>Use this method if the user cancelled and you would like him or her to sign again or restart the authentication process.</remarks>
		protected virtual void Reset()
		{
			// Both values are session-backed, so a reset clears state for the next request as well
			// as this one.
			IsInitialized = false;
			DestinationUrl = null;
		}

		[Obsolete("No longer in use. Cannot use Request.Browser.JavaApplets because it is not browser compatible (e.g. always returns false for Opera).", true)]
		internal bool SupportsApplets()
		{
			return HttpContext.Current.Request.Browser.JavaApplets;
		}

		/// <summary>
		/// Order matters: the flag is set first so no further handlers are wired, then the control
		/// is reset before Error fires, so a handler sees a clean state.
		/// </summary>
		internal void RegisterException(Exception ex)
		{
			// set that exception has occurred
			// - registering this allows us to prohibit from calling any more event handlers
			isExceptionoccurred = true;

			// have to log this manually due to its position in the handler chain
			log.Error(ex.Message, ex);

			// reset the control to prepare for another round
			Reset();

			// fire Error event
			Web.Common.ErrorEventArgs args = new galneLin.SecurityServer.Web.Common.ErrorEventArgs();
			args.Exception = ex;
			OnError(args);
		}

		/// <summary>
		/// Returns the current url to the page, including any querystring. If ensureParameterReady is true, the url is made to end with '?' or '&'.
		/// </summary>
		/// <returns>The current url, either including '?' or '&' or not.</returns>
		internal static string GetCurrentUrl(bool ensureParameterReady)
		{
			// the url may go through ISAPI filters, e.g.the NT Domino IIOP Session Authentication filter
			// by calling Response.ApplyAppPathModifier(..) it allows for these sort of filters to modify
			// this url in order to enable some session authentication tricks
			string url = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority) + HttpContext.Current.Response.ApplyAppPathModifier(HttpContext.Current.Request.Url.AbsolutePath) + HttpContext.Current.Request.Url.Query;

			// Leaves the url ready for "name=value" to be appended, e.g. "/p.aspx" becomes
			// "/p.aspx?" and "/p.aspx?a=1" becomes "/p.aspx?a=1&".
			if (ensureParameterReady)
			{
				if (url.IndexOf("?") == -1)
				{
					url += "?";
				}
				else
				{
					if (url.EndsWith("?"))
					{
						// ok
					}
					else if (url.EndsWith("&"))
					{
						// ok
					}
					else
					{
						// do not know where we are, so we set it to the beginning
						url += "&";
					}
				}
			}
			return url;
		}

		/// <summary>
		/// Returns the current url to the page, including any querystring.
		/// </summary>
		/// <returns></returns>
		internal static string GetCurrentUrl()
		{
			return GetCurrentUrl(false);
		}
		#endregion
		#region Private support

		private void ErrorHandler(object sender, Web.Common.ErrorEventArgs e)
		{
			// Reset runs before Error is raised, so the handler can restart the flow without stale
			// session state.
			Reset();

			OnError(e);
		}
		#endregion
		#region Fields

		private Screens.Screen _currentScreen;
		internal bool isExceptionoccurred;

		#endregion
	}
}
