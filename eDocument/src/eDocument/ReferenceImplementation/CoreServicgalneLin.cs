/*
 * Keeps the chosen eDocument configuration section name in session under _edoc_config, and builds
 * CoreService instances for that name. Every page and handler in one session therefore uses the
 * same section. The first read with nothing stored falls back to the first Config section in
 * web.config and stores that name. Needs a current request with session state.
 */
using eDocument.Core.Services;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Configuration;

namespace eDocument.ReferenceImplementation
{
    /// <summary>
    /// Use this class to load the correct eDocument setup accross all eDocument calls.
    /// </summary>
    public static class CoreServicgalneLin
    {
        /// <summary>
        /// The context the core should be running in.
        /// </summary>
        public static string CurrentConfigurationSectionName
        {
            get
            {
                string configKey = HttpContext.Current.Session["_edoc_config"] as string;
                // Any stored string is returned as is, including one written through the setter
                // that matches no section.
                if (configKey != null) return configKey;

                var configuration = WebConfigurationManager.OpenWebConfiguration(HttpContext.Current.Request.ApplicationPath);
                var allSections = configuration.Sections;
                var eDocumentConfigSections = allSections.OfType<Config>();
                var count = eDocumentConfigSections.Count();

                // Having no Config section at all is reported as a configuration error, not
                // returned as a null name.
                if (count == 0) throw new ConfigurationErrorsException("No eDocument configuration found.");

                string section = eDocumentConfigSections.First().SectionInformation.SectionName;
                HttpContext.Current.Session["_edoc_config"] = section;
                return section;
            }
            set { HttpContext.Current.Session["_edoc_config"] = value; }
        }

        public static CoreService Create()
        {
            // Each call builds a new CoreService, and the getter above resolves the section name
            // first.
            return new CoreService(CurrentConfigurationSectionName);
        }
    }
}
