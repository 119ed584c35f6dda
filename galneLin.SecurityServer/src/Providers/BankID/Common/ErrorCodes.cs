using System.Security.Cryptography.X509Certificates;

using log4net;

namespace galneLin.SecurityServer.Providers.BankID.Common
{
    static class ErrorCodes
    {
        /// <summary>
        /// Two codes are strings and one is an int. CLIENT_IP_MISMATCH cannot be compared directly
        /// against the string codes.
        /// </summary>
        public const string USER_ABORTED = "9001";
        public const string BACKEND_COM_TIMEOUT = "5001";
        public const int CLIENT_IP_MISMATCH = 999;
        /// <summary>
        /// First level code of every failed call to BankID's server library.
        /// </summary>
        public const string ERRORCODE1_D100 = "[ERR1=D100]";
    }
}
