/*
 * Holds string keys for stored state, three provider GUIDs, and configuration key names. The class
 * is sealed and has a private constructor, so it is used only through its static members.
 */
using System;

namespace galneLin.SecurityServer.Web.Common
{
    /// <summary>
    /// Various constants
    /// </summary>
    sealed class Constants
    {
        #region Constants

        /// <summary>
        /// Keys come in auth/sign pairs for initialized, completed, current and previous screen
        /// name. Each value is distinct, so the two controls keep separate state entries.
        /// </summary>
        public const string STATEKEY_AUTHCONTROL_ISINITIALIZED = "____authcontrolisninited";
        public const string STATEKEY_SIGNCONTROL_ISINITIALIZED = "____signcontrolisninited";
        public const string STATEKEY_AUTHCONTROL_ISCOMPLETED = "____authcontroliscompleted";
        public const string STATEKEY_SIGNCONTROL_ISCOMPLETED = "____signcontroliscompleted";
        public const string STATEKEY_AUTHCONTROL_CURRENT_SCREENAME = "____authcontrolcurrentscreenname";
        public const string STATEKEY_SIGNCONTROL_CURRENT_SCREENAME = "____signcontrolcurrentscreenname";
        public const string STATEKEY_AUTHCONTROL_PREVIOUS_SCREENAME = "____authcontrolprevious";
        public const string STATEKEY_SIGNCONTROL_PREVIOUS_SCREENAME = "____signcontrolprevious";
        public const string STATEKEY_PKISERVER_REQUESTTIME = "____pkiserverrequesttime";
        public const string STATEKEY_SESSION_PKIMETHOD = "____pkiscsessionpkimethod";
        public const string STATEKEY_RESOURCEMANAGER = "____pkiscresourcemanager";

        /// <summary>
        /// Guid values cannot be const, so they are static readonly; they are compared as
        /// identifiers.
        /// </summary>
        public readonly static Guid PKIPROVIDER_MOBILEPKI = new Guid("36058E62-B582-4D10-B183-01063133E03C");
        public readonly static Guid PKIPROVIDER_BANKID = new Guid("26058E62-B582-4D10-B183-01063133E03C");
        public readonly static Guid PKIPROVIDER_BUYPASS = new Guid("46058E62-B582-4D10-B183-01063133E03C");

        /// <summary>
        /// Key names for individual configuration settings, kept here so every reader uses the same
        /// string.
        /// </summary>
        public const string CONFIG_CONSUMER_USERNAME = "galneLin.SecurityServer.Consumer.Username";
        public const string CONFIG_CONSUMER_PASSWORD = "galneLin.SecurityServer.Consumer.Password";
        public const string CONFIG_BANKID_SERVERURL = "galneLin.SecurityServer.BankID.Server.Url";
        public const string CONFIG_BANKID_DETECTORAPPLETCODEBASE = "galneLin.SecurityServer.Web.BankID.DetectorApplet.CodeBase";
        public const string CONFIG_BUYPASS_MERCHANTID = "galneLin.SecurityServer.Buypass.MerchantID";

        #endregion

        /// <summary>
        /// The private constructor blocks instantiation.
        /// </summary>
        private Constants()
        {
        }
    }
}
