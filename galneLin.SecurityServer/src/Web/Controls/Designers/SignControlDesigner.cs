using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using System.IO;
using galneLin.SecurityServer.Web.Controls;

namespace galneLin.SecurityServer.Web.Controls.Designers 
{
	[Serializable]
	internal sealed class SignControlDesigner : ControlDesigner
	{
		public override string GetDesignTimeHtml()
		{
			StringWriter sw = new StringWriter();
			HtmlTextWriter tw = new HtmlTextWriter(sw);

			// Component is the control on the design surface; its children are replaced only for
			// design-time rendering.
			SignControl mySignControl = (SignControl)Component;

			// create temorary control to replace original control
			// this is necessary as GDI does not like activex/applet controls
			Label l = new Label();
			// The real control would load an applet, which the designer cannot draw, so a plain
			// label stands in.
			l.Text = "SignControl";
			l.Style.Add("LEFT", "0px");
			l.Style.Add("TOP", "0px");
			l.Style.Add("POSITION", "absolute");
			
			// remove all controls to control collection and add tmp control
			mySignControl.Controls.Clear();
			// Clearing first leaves the label as the only child, so only it is rendered.
			mySignControl.Controls.Add(l);

			// render the control as HTML into StringWriter
			mySignControl.RenderControl(tw);

			// return string representation of StringWriter
			return sw.ToString();

		}
	}
}
