// Stand-in for eDocument's viewer model control (eDocument.Viewer.Model.ViewerModel). Declared with
// the members the pages use; the form viewer issue fills in the viewer.
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using eDocument.Viewer.Controls;

namespace eDocument.Viewer.Model
{
	/// <summary>
	/// The control that runs a form; its model is kept in the session under <see cref="SessionKey"/>.
	/// </summary>
	public class ViewerModel : Control
	{
		/// <summary>The session key of the model of the form being filled in.</summary>
		public const string SessionKey = "eDocument.Viewer.Model";

		private readonly List<NavigatorButton> buttons = new List<NavigatorButton>();

		public string SubmitUserUsername { get; set; }
		public int? SecurityLevel { get; set; }
		public string ConfigurationSectionName { get; set; }
		public DocumentTitle ViewerDocumentTitle { get; set; }
		public GuidanceBox ViewerGuidanceBox { get; set; }

		public void AddNavigatorButton(NavigatorButton button)
		{
			buttons.Add(button);
		}

		/// <summary>Drops the session's model.</summary>
		public static void Clear()
		{
			HttpContext.Current.Session.Remove(SessionKey);
		}

		/// <summary>Saves the session's model for the user (after a delayed save).</summary>
		public static void Save(string username)
		{
			throw new NotImplementedException("The form viewer saves the session's model.");
		}
	}
}
