// Stand-in for eDocument's viewer settings (eDocument.Viewer.WebForm): the switch Global.asax sets.
namespace eDocument.Viewer
{
	public static class WebForm
	{
		/// <summary>Set at start by the site (Global.asax).</summary>
		public static bool AlwaysPublish { get; set; }
	}
}
