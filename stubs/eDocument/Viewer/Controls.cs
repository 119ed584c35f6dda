// Stand-in for eDocument's viewer controls (eDocument.Viewer.Controls). Declared for the pages;
// the form viewer issue fills them in.
using System.Web.UI.WebControls;

namespace eDocument.Viewer.Controls
{
	public class DocumentTitle : WebControl { }
	public class PageTitle : WebControl { }
	public class Section : WebControl { }
	public class Navigation : WebControl { }
	public class GuidanceBox : WebControl { }
	public class CultureList : WebControl { }
	public class NavigatorButton : WebControl { }
	public class ForwardSummarySubmitNavigatorButton : NavigatorButton { }
}
