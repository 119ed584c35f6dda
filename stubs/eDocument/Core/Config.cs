// Stand-in for eDocument's configuration section (eDocument.Core.Services.Config): names the data
// file, and the templates and categories of that file which one configuration serves.
using System;
using System.Configuration;
using System.Linq;

namespace eDocument.Core.Services
{
	/// <summary>
	/// One eDocument configuration, declared in web.config as a section of this type:
	/// &lt;eDocumentPrivat dataFile="~/App_Data/eDocument.xml" templates="A,B" categories="X,Y" /&gt;.
	/// </summary>
	public class Config : ConfigurationSection
	{
		/// <summary>The data file (templates and categories); "~/" is the site's root.</summary>
		[ConfigurationProperty("dataFile", DefaultValue = "~/App_Data/eDocument.xml")]
		public string DataFile
		{
			get { return (string)this["dataFile"]; }
			set { this["dataFile"] = value; }
		}

		/// <summary>Comma separated names of the templates this configuration serves.</summary>
		[ConfigurationProperty("templates", IsRequired = true)]
		public string Templates
		{
			get { return (string)this["templates"]; }
			set { this["templates"] = value; }
		}

		/// <summary>Comma separated names of the categories this configuration serves.</summary>
		[ConfigurationProperty("categories", DefaultValue = "")]
		public string Categories
		{
			get { return (string)this["categories"]; }
			set { this["categories"] = value; }
		}

		internal static string[] Split(string list)
		{
			return (list ?? "").Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
		}
	}
}
