using System;
using System.Text;
using log4net;
using log4net.Core;
using galneLin.SecurityServer.Providers.BankID.Common;

namespace galneLin.SecurityServer.Providers.BankID
{
    /// <summary>
    /// What Facade.GetTag sends as info items to get the client applet's tag.
    /// </summary>
    internal sealed class GetTagRequest
    {
        /// <summary>"auth" or "sign".</summary>
        public string Action { get; set; }
        /// <summary>Url of the BankID server handler.</summary>
        public string Url { get; set; }
        /// <summary>Token type, e.g. "roaming".</summary>
        public string Token { get; set; }
        /// <summary>The page to return to when the client is done.</summary>
        public string NextUrl { get; set; }
        /// <summary>Client type, e.g. "NC".</summary>
        public string Client { get; set; }
        /// <summary>The browser's user agent.</summary>
        public string UserAgent { get; set; }
        /// <summary>Java version reported by the detector applet.</summary>
        public string JavaVersion { get; set; }
        /// <summary>Operating system reported by the detector applet.</summary>
        public string OS { get; set; }
        /// <summary>The BankID session id.</summary>
        public string Sid { get; set; }
        /// <summary>Optional: Constants.LOCALE_NORWEGIAN or LOCALE_ENGLISH.</summary>
        public string Locale { get; set; }
        /// <summary>Applet height; 0 means not given.</summary>
        public int Height { get; set; }
        /// <summary>Applet width; 0 means not given.</summary>
        public int Width { get; set; }

        /// <summary>
        /// Throws ArgumentException naming the first required field that is null or empty.
        /// </summary>
        public void Validate()
        {
            Require("Action", Action);
            Require("Url", Url);
            Require("Token", Token);
            Require("NextUrl", NextUrl);
            Require("Client", Client);
            Require("UserAgent", UserAgent);
            Require("JavaVersion", JavaVersion);
            Require("OS", OS);
            Require("Sid", Sid);
        }

        private static void Require(string name, string value)
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentException("GetTagRequest." + name + " cannot be null or empty.", name);
        }

        /// <summary>
        /// Leaves an empty locale empty; maps a culture name ("nb-NO", "no", "nn") or any casing of
        /// the locale words to LOCALE_NORWEGIAN, and anything else to LOCALE_ENGLISH.
        /// </summary>
        public void EnsureAppropriateLocale()
        {
            if (string.IsNullOrEmpty(Locale)) return;
            string locale = Locale.ToLowerInvariant();
            if (locale == Constants.LOCALE_NORWEGIAN.ToLowerInvariant() || locale.StartsWith("nb") || locale.StartsWith("nn") || locale.StartsWith("no"))
                Locale = Constants.LOCALE_NORWEGIAN;
            else
                Locale = Constants.LOCALE_ENGLISH;
        }

        /// <summary>
        /// Writes the request to the log at the given level.
        /// </summary>
        public void Log(ILog log, Level logLevel)
        {
            if (log.Logger.IsEnabledFor(logLevel))
                log.Logger.Log(typeof(GetTagRequest), logLevel, ToString(), null);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("GetTagRequest:");
            sb.AppendFormat(" Action={0} Url={1} Token={2} NextUrl={3} Client={4} UserAgent={5}", Action, Url, Token, NextUrl, Client, UserAgent);
            sb.AppendFormat(" JavaVersion={0} OS={1} Sid={2} Locale={3} Height={4} Width={5}", JavaVersion, OS, Sid, Locale, Height, Width);
            return sb.ToString();
        }
    }
}
