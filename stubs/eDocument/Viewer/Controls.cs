// Stand-in for eDocument's viewer controls (eDocument.Viewer.Controls): the places the ViewerModel
// renders a form into, and its navigator buttons.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace eDocument.Viewer.Controls
{
	/// <summary>The template's title.</summary>
	public class DocumentTitle : WebControl { public DocumentTitle() : base(HtmlTextWriterTag.H1) { } }

	/// <summary>The current page's title.</summary>
	public class PageTitle : WebControl { public PageTitle() : base(HtmlTextWriterTag.H2) { } }

	/// <summary>The current page's fields, or the summary of all values.</summary>
	public class Section : WebControl { public Section() : base(HtmlTextWriterTag.Div) { } }

	/// <summary>The list of the form's pages.</summary>
	public class Navigation : WebControl { public Navigation() : base(HtmlTextWriterTag.Div) { } }

	/// <summary>The template's guidance text.</summary>
	public class GuidanceBox : WebControl { public GuidanceBox() : base(HtmlTextWriterTag.Div) { } }

	/// <summary>One button per culture of the template.</summary>
	public class CultureList : WebControl { public CultureList() : base(HtmlTextWriterTag.Div) { } }

	/// <summary>What a <see cref="NavigatorButton"/> does.</summary>
	public enum NavigatorAction { Previous, Abort, Next, SaveAndExit }

	/// <summary>A button handed to ViewerModel.AddNavigatorButton.</summary>
	public class NavigatorButton : Button
	{
		/// <summary>What the button does.</summary>
		public NavigatorAction Action { get; set; }
	}

	/// <summary>Next on a page, Summary on the last page, Submit on the summary.</summary>
	public class ForwardSummarySubmitNavigatorButton : NavigatorButton
	{
		public ForwardSummarySubmitNavigatorButton() { Action = NavigatorAction.Next; }
	}
}
