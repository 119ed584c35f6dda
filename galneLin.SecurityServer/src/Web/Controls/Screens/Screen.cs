using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using galneLin.SecurityServer.Web.Common;

namespace galneLin.SecurityServer.Web.Controls.Screens
{
	/// <summary>
	/// Base class for the screens rendered by a control.
	/// </summary>
	internal abstract class Screen : WebControl, INamingContainer
	{
		/// <summary>
		/// The parent control
		/// </summary>
		protected Control control;

		/// <summary>
		/// Raised when document has been signed.
		/// </summary>
		public event EventHandler<SignedEventArgs> Signed;

		/// <summary>
		/// Raised when user has been authenticated.
		/// </summary>
		public event EventHandler<AuthenticatedEventArgs> Authenticated;

		protected void OnSigned(SignedEventArgs e)
		{
			// Without a subscriber the event is dropped silently, unlike the control-level events,
			// which throw.
			if (Signed != null)
			{
				Signed(this, e);
			}
		}

		protected void OnAuthenticated(AuthenticatedEventArgs e)
		{
			if (Authenticated != null)
			{
				// The owning control subscribes here in CreateChildControls; with no subscriber
				// completion is ignored.
				Authenticated(this, e);
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="control"></param>
		protected Screen(Control control)
		{
			// Kept so screens can read configuration, size and texts from the owning control.
			this.control = control;
		}
	}
}
