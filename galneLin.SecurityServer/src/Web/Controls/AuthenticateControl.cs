using System;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using log4net;
using galneLin.SecurityServer.Web.Common;
using galneLin.SecurityServer.Web.Controls.Screens;
using galneLin.SecurityServer.Web.Controls.Designers;

namespace galneLin.SecurityServer.Web.Controls
{
	/// <summary>
	/// A web control to user for authenticating users.
	/// </summary>
	[Designer("galneLin.SecurityServer.Web.Controls.Designers.AuthenticateControlDesigner, galneLin.SecurityServer.Web")]
	public sealed class AuthenticateControl : Control
	{
		#region fields
		private static readonly ILog _log = LogManager.GetLogger(typeof(AuthenticateControl).FullName);
		#endregion

		#region Properties
		///<summary>
		/// Gets or sets a string that represents culture info.
		///</summary>
		/// <remarks>
		/// This property by default will be set to 'Thread.CurrentUICulture'.
		/// </remarks>
		[Category("galneLin Security Server")]
		[Browsable(false)]
		[Description("The cultureinfo")]
		public string CultureInfo
		{
			get
			{
				// The session value wins; without one the current UI culture is used, and an empty
				// string only if there is no current thread.
				object cultureInfo = HttpContext.Current.Session["_____pkiserverauthenticatecontrolcultureinfo"];
				string _cultureInfo = string.Empty;
				if (cultureInfo != null)
				{
					_cultureInfo = cultureInfo.ToString();
				}
				else if (Thread.CurrentThread != null)
				{
					_cultureInfo = Thread.CurrentThread.CurrentUICulture.ToString();
				}
				return _cultureInfo;
			}
			set
			{
				HttpContext.Current.Session["_____pkiserverauthenticatecontrolcultureinfo"] = value;
			}
		}

		internal string AuthenticationUrl
		{
			get
			{
				return HttpContext.Current.Request.Url.AbsoluteUri;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether or not the control is completed (that is, when user is authenticated).
		/// </summary>
		[Browsable(false)]
		public override bool IsControlCompleted
		{
			get
			{
				// A missing session value counts as not completed.
				object obj = Page.Session["____authcontroliscompleted"];

				if (obj == null)
					return false;
				else
					return Convert.ToBoolean(obj);
			}
			set
			{
				Page.Session["____authcontroliscompleted"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether or not the control is initialized (that is, when authentication is started).
		/// </summary>
		[Browsable(false)]
		protected override bool IsInitialized
		{
			get
			{
				// A missing session value counts as not initialized, so a fresh session always
				// starts a new flow.
				object obj = Page.Session["____authcontrolisninited"];
				
				if (obj == null)
					return false;
				else
					return Convert.ToBoolean(obj);
			}
			set
			{
				Page.Session["____authcontrolisninited"] = value;
			}
		}

		#endregion
		#region public methods & events

		/// <summary>
		/// Raised when the authenticate process is completed.
		/// </summary>
		[Category("galneLin SecurityServer")]
		[Description("The Authenticated event is raised when the authenticate process is completed.")]
		public event EventHandler<AuthenticatedEventArgs> Authenticated;

		private void OnAuthenticated(AuthenticatedEventArgs e)
		{
			if (Authenticated != null)
			{
				try
				{
					Authenticated(this, e);
				}
				catch (System.Threading.ThreadAbortException threadAbortEx)
				{
					throw new System.Exception("A ThreadAbortException occurred as a result to the AuthenticateControl.Authenticated event. If you perform a redirect in your eventhandler, verify that you do so without ending the response (e.g. Response.Redirect(\"Page.aspx\", false)).", threadAbortEx);
				}
				catch (System.Exception ex)
				{
					// The exception is logged and rethrown unwrapped, unlike the Error event which
					// wraps it.
					_log.Error("An error occurred in your handler for event AuthenticateControl.Authenticated: " + ex.Message, ex);
					throw;
				}
			}
			else
			{
				// Authentication has no silent outcome: a page must subscribe to Authenticated or
				// every completion throws.
				throw new System.Exception("No eventhandler registered for AuthenticateControl.Authenticated event. Register an eventhandler for this event.");
			}
		}

		#endregion
		#region logic methods

		/// <summary>
		/// Renders the content into the control based on the current state of the control.
		/// </summary>
		protected override void CreateChildControls()
		{
			try
			{
				base.CreateChildControls();

                // Only these three providers pick a screen; for any other value CurrentScreen
                // stays as it was, possibly null.
                if (PkiProvider == PkiProvider.BankID)
				    SetCurrentScreen(new Screens.BankID.AuthenticateClientScreen(this));
                else if (PkiProvider == PkiProvider.Buypass)
                    SetCurrentScreen(new Screens.Buypass.AuthenticateClientScreen(this));
                else if (PkiProvider == PkiProvider.Dummy)
                    SetCurrentScreen(new Screens.Dummy.AuthenticateClientScreen(this));

				// Added even when an exception was registered, but the Authenticated handler is
				// wired only when none was.
				Controls.Add(CurrentScreen);
                if (!IsExceptionoccurred)
                {
                    if (CurrentScreen != null)
                    {
                        CurrentScreen.Authenticated += new EventHandler<AuthenticatedEventArgs>(AuthenticatedHandler);
                    }
                }
			}
			catch (System.Exception ex)
			{
				RegisterException(ex);
			}
		}

		/// <summary>
		/// Discards the current document and renders the control again.
		/// </summary>
		/// <remarks>Use this method if the user cancelled and you would like him or her to sign again or restart the authentication process.</remarks>
		protected override void Reset()
		{
			base.Reset();
			// Clears the session culture so the next round falls back to the current UI culture.
			CultureInfo = null;
		}

		private void AuthenticatedHandler(object sender, AuthenticatedEventArgs e)
		{
			// Session state is reset before the event so a handler that redirects or restarts
			// begins from a clean state.
			Reset();
			OnAuthenticated(e);
		}
		#endregion
	}
}
