/*
 * Maps a custom configuration section with two optional child elements, Buypass and BankID, onto
 * typed read-only properties. Config hands out each child element only when it is written in the
 * configuration, so callers must check for null before reading any setting. Each setting reads its
 * attribute through the ConfigurationElement indexer, and an attribute left out falls back to its
 * declared DefaultValue.
 */
using System.Configuration;

namespace galneLin.SecurityServer.Providers
{
    /// <summary>
    /// The SecurityServer configuration section, read by the Buypass service and the BankID
    /// facade: &lt;SecurityServer&gt;&lt;Buypass .../&gt;&lt;BankID .../&gt;&lt;/SecurityServer&gt;.
    /// </summary>
    public sealed class Config : ConfigurationSection
    {
        /// <summary>
        /// The Buypass element, or null when the section has none.
        /// </summary>
        [ConfigurationProperty("Buypass")]
        public BuypassElement Buypass
        {
            get
            {
                var element = (BuypassElement)this["Buypass"];
                // The configuration system creates an element object for a declared property even
                // when the file has none, so ElementInformation.IsPresent is what tells a written
                // element from a default one; without this check the getter would never return
                // null.
                return element.ElementInformation.IsPresent ? element : null;
            }
        }

        /// <summary>
        /// The BankID element, or null when the section has none.
        /// </summary>
        [ConfigurationProperty("BankID")]
        public BankIDElement BankID
        {
            get
            {
                var element = (BankIDElement)this["BankID"];
                // Same presence check as Buypass, so a section holding only a Buypass element
                // still gives null here.
                return element.ElementInformation.IsPresent ? element : null;
            }
        }
    }

    /// <summary>
    /// Buypass settings.
    /// </summary>
    public sealed class BuypassElement : ConfigurationElement
    {
        [ConfigurationProperty("MerchantID")]
        public string MerchantID
        {
            get { return (string)this["MerchantID"]; }
        }
    }

    /// <summary>
    /// BankID merchant settings.
    /// </summary>
    public sealed class BankIDElement : ConfigurationElement
    {
        [ConfigurationProperty("KeyLocation")]
        public string KeyLocation { get { return (string)this["KeyLocation"]; } }

        [ConfigurationProperty("Password")]
        public string Password { get { return (string)this["Password"]; } }

        [ConfigurationProperty("WebAddress")]
        public string WebAddress { get { return (string)this["WebAddress"]; } }

        /// <summary>
        /// The string settings up to ProxyPort are taken as written, with no parsing or checking in
        /// this class; ProxyPort, for example, stays a string, and any conversion is left to the
        /// reader.
        /// </summary>
        [ConfigurationProperty("TagCache")]
        public string TagCache { get { return (string)this["TagCache"]; } }

        [ConfigurationProperty("TrustStore")]
        public string TrustStore { get { return (string)this["TrustStore"]; } }

        [ConfigurationProperty("GrantedPolicies")]
        public string GrantedPolicies { get { return (string)this["GrantedPolicies"]; } }

        [ConfigurationProperty("ProxyServer")]
        public string ProxyServer { get { return (string)this["ProxyServer"]; } }

        [ConfigurationProperty("ProxyPort")]
        public string ProxyPort { get { return (string)this["ProxyPort"]; } }

        /// <summary>
        /// When the attribute is left out, Target reads "_self".
        /// </summary>
        [ConfigurationProperty("Target", DefaultValue = "_self")]
        public string Target { get { return (string)this["Target"]; } }

        [ConfigurationProperty("ServerTimeout")]
        public string ServerTimeout { get { return (string)this["ServerTimeout"]; } }

        [ConfigurationProperty("SessionKeep")]
        public string SessionKeep { get { return (string)this["SessionKeep"]; } }

        /// <summary>
        /// The two booleans are converted by the configuration system. Leaving them out gives
        /// ContinueOtpSession false and PerformMitmCheck true, so the MITM check is on unless it is
        /// switched off in the file.
        /// </summary>
        [ConfigurationProperty("ContinueOtpSession", DefaultValue = false)]
        public bool ContinueOtpSession { get { return (bool)this["ContinueOtpSession"]; } }

        [ConfigurationProperty("PerformMitmCheck", DefaultValue = true)]
        public bool PerformMitmCheck { get { return (bool)this["PerformMitmCheck"]; } }

        [ConfigurationProperty("DetectorAppletCodeBase")]
        public string DetectorAppletCodeBase { get { return (string)this["DetectorAppletCodeBase"]; } }
    }
}
