using System;
using System.Configuration;
using System.Web.Hosting;
using log4net;

namespace galneLin.SecurityServer.Providers.BankID
{
    /// <summary>
    /// The BankID merchant settings of one SecurityServer configuration section, as BID_OpenSession
    /// and GetTag need them.
    /// </summary>
    internal sealed class MerchantConfiguration
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MerchantConfiguration).FullName);

        private readonly string _sectionName;
        private readonly Config _config;

        /// <summary>
        /// Reads the section by name; a missing section or BankID element is reported by Validate.
        /// </summary>
        public MerchantConfiguration(string sectionName)
        {
            _sectionName = sectionName;
            _config = ConfigurationManager.GetSection(sectionName) as Config;
        }

        /// <summary>
        /// The whole configuration section.
        /// </summary>
        public Config Config { get { return _config; } }

        private BankIDElement BankID { get { return _config == null ? null : _config.BankID; } }

        /// <summary>
        /// Path to the merchant's key store; "~/" is mapped to the site's folder.
        /// </summary>
        public string KeyLocation
        {
            get
            {
                string location = BankID.KeyLocation;
                if (location != null && location.StartsWith("~/") && HostingEnvironment.IsHosted)
                    location = HostingEnvironment.MapPath(location);
                return location;
            }
        }

        /// <summary>
        /// The key store's password.
        /// </summary>
        public string Password { get { return BankID.Password; } }

        /// <summary>
        /// The merchant's web address as registered with BankID.
        /// </summary>
        public string WebAddress { get { return BankID.WebAddress; } }

        /// <summary>
        /// Tag cache location.
        /// </summary>
        public string TagCache { get { return BankID.TagCache; } }

        /// <summary>
        /// Trust store location.
        /// </summary>
        public string TrustStore { get { return BankID.TrustStore; } }

        /// <summary>
        /// Granted certificate policies.
        /// </summary>
        public string GrantedPolicies { get { return BankID.GrantedPolicies; } }

        /// <summary>
        /// Proxy server host.
        /// </summary>
        public string ProxyServer { get { return BankID.ProxyServer; } }

        /// <summary>
        /// Proxy server port.
        /// </summary>
        public string ProxyPort { get { return BankID.ProxyPort; } }

        /// <summary>
        /// The frame the client opens the next url in.
        /// </summary>
        public string Target { get { return BankID.Target; } }

        /// <summary>
        /// The client's timeout.
        /// </summary>
        public string ServerTimeout { get { return BankID.ServerTimeout; } }

        /// <summary>
        /// Optional session keep value.
        /// </summary>
        public string SessionKeep { get { return BankID.SessionKeep; } }

        /// <summary>
        /// Throws ConfigurationErrorsException when the section, its BankID element or a setting
        /// BID_OpenSession and GetTag need is missing.
        /// </summary>
        public void Validate()
        {
            log.Debug("Validate() start");
            if (_config == null)
                throw new ConfigurationErrorsException("Missing configuration section '" + _sectionName + "'.");
            if (BankID == null)
                throw new ConfigurationErrorsException("Missing BankID element in configuration section '" + _sectionName + "'.");
            Require("KeyLocation", KeyLocation);
            Require("Password", Password);
            Require("WebAddress", WebAddress);
            Require("Target", Target);
            Require("ServerTimeout", ServerTimeout);
            log.Debug("Validate() end");
        }

        private void Require(string name, string value)
        {
            if (string.IsNullOrEmpty(value))
                throw new ConfigurationErrorsException("Missing BankID attribute '" + name + "' in configuration section '" + _sectionName + "'.");
        }
    }
}
