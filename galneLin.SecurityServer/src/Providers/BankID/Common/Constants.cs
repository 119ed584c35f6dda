/*
 * Holds the constants shared by the BankID provider code: an application-state key, native error
 * codes, locale names, query string parameter names and info item keys. Every member is const, so
 * each value is copied into its uses at compile time and the class carries no runtime state.
 */
using System;
using System.Resources;
using System.Web;
using System.Web.UI;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Xml.XPath;

using log4net;

namespace galneLin.SecurityServer.Providers.BankID.Common
{
    static class Constants
    {
        // Application key that determines whether the BankID server has already been initialized on the Current AppDomain.
        public const string APPKEY_ISINITIALIZED = "BIDSERVER_";

        // Native BankID Server error codes.
        public const int BIDERROR_UNABLETOOPENKEYSTOREFILE = 2007;
        public const int BIDERROR_WRONGBIDPASSWORD = 2046;
        public const int BIDERROR_LOCALHOST_NOT_SUPPORTED = 28003;
        /// <summary>
        /// ITEM_NOT_FOUND lacks the BIDERROR_ prefix but belongs with the native codes above. All
        /// of them are int, so they compare directly with the Int32 results of the native calls.
        /// </summary>
        public const int ITEM_NOT_FOUND = 2022;

        // Locale constants.
        public const string LOCALE_NORWEGIAN = "Norwegian";
        public const string LOCALE_ENGLISH = "English";

        // QueryString parameter names
        public const string QSPARAMNAME_SERVERCHALLENGE = "serverChallenge";
        public const string QSPARAMNAME_PKCS7 = "pkcs7";
        public const string QSPARAMNAME_CLAIMEDMERCHANTNAME = "claimedMerchantName";
        public const string QSPARAMNAME_STATUS = "status";
        public const string QSPARAMNAME_SDO = "sdo";
        public const string QSPARAMNAME_ERRCODE = "errCode";
        public const string QSPARAMNAME_DATA = "data";
        public const string QSPARAMNAME_MIMETYPE = "mimeType";
        public const string QSPARAMNAME_DATADESCRIPTION = "dataDescription";
        /// <summary>
        /// This is "nextURL", while BIDINFOITEMKEY_NEXTURL is "nexturl". The two differ in case, so
        /// they cannot be swapped wherever a lookup is case-sensitive.
        /// </summary>
        public const string QSPARAMNAME_NEXTURL = "nextURL";
        /// <summary>
        /// This is a parameter value rather than a parameter name, even though it sits in this
        /// group.
        /// </summary>
        public const string QSPARAMVALUE_OK = "OK";

        // BankID Info item keys
        public const string BIDINFOITEMKEY_ACTION = "action";
        public const string BIDINFOITEMKEY_URL = "url";
        public const string BIDINFOITEMKEY_TOKEN = "token";
        public const string BIDINFOITEMKEY_NEXTURL = "nexturl";
        public const string BIDINFOITEMKEY_CLIENT = "client";
        public const string BIDINFOITEMKEY_USERAGENT = "useragent";
        public const string BIDINFOITEMKEY_JAVAVERSION = "javaversion";
        public const string BIDINFOITEMKEY_OS = "os";
        public const string BIDINFOITEMKEY_SID = "sid";
        public const string BIDINFOITEMKEY_HEIGHT = "height";
        public const string BIDINFOITEMKEY_WIDTH = "width";
        public const string BIDINFOITEMKEY_SESSIONKEEP = "sessionKeep";
        public const string BIDINFOITEMKEY_TIMEOUT = "timeout";
        public const string BIDINFOITEMKEY_TARGET = "target";
        public const string BIDINFOITEMKEY_LOCALE = "locale";
        public const string BIDINFOITEMKEY_ADDITIONAL_SOCIALNO = "addsocialno";
        public const string BIDINFOITEMKEY_ADDITIONAL_ACCOUNTNO = "addaccountno";
        public const string BIDINFOITEMKEY_ADDITIONAL_ORGANISATIONNO = "addorganisationno";
        public const string BIDINFOITEMKEY_SOCIALNO = "socialno";
        public const string BIDINFOITEMKEY_ACCOUNTNO = "accountno";
        public const string BIDINFOITEMKEY_ORGANISATIONNO = "organisationno";
        public const string BIDINFOITEMKEY_C_OTPSESSION = "c_otpsession";
        public const string BIDINFOITEMKEY_CLIENTIP = "clientIp";
        /// <summary>
        /// Same text as QSPARAMNAME_SERVERCHALLENGE, so one literal names both the query string
        /// parameter and the info item.
        /// </summary>
        public const string BIDINFOITEMKEY_SERVERCHALLENGE = "serverChallenge";
    }
}
