using log4net;
using log4net.Core;

namespace galneLin.SecurityServer.Providers.Buypass
{
    /// <summary>
    /// Outcome of a Buypass authentication.
    /// </summary>
    public sealed class AuthenticateResult : ILoggable
    {
        /// <summary>
        /// Buypass error code for "aborted, no identity from the client".
        /// </summary>
        private const int RESULTCODE_ABORT = 2;

        /// <summary>
        /// Buypass error code for "session timed out".
        /// </summary>
        private const int RESULTCODE_TIMEOUT = 3;

        /// <summary>
        /// Buypass error code, 0 on success.
        /// </summary>
        public int ResultCode { get; set; }

        /// <summary>
        /// Whether ResultCode is 0.
        /// </summary>
        public bool IsSuccess { get { return ResultCode == 0; } }

        /// <summary>
        /// Whether the Buypass session timed out.
        /// </summary>
        public bool IsTimeout { get { return ResultCode == RESULTCODE_TIMEOUT; } }

        /// <summary>
        /// Whether the user aborted.
        /// </summary>
        public bool IsAbort { get { return ResultCode == RESULTCODE_ABORT; } }

        /// <summary>
        /// Error text when not successful.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Distinguished name of the issuing CA.
        /// </summary>
        public string CertificateAuthorityDistinguishedName { get; set; }

        /// <summary>
        /// Certificate common name.
        /// </summary>
        public string CommonName { get; set; }

        /// <summary>
        /// The card holder's person id.
        /// </summary>
        public string SocialSecurityNumber { get; set; }

        /// <summary>
        /// Certificate serial.
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// The card holder's first name.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// The card holder's last name.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// Logs the result; the person id is left out.
        /// </summary>
        public void Log(ILog log, Level logLevel)
        {
            log.Logger.Log(typeof(AuthenticateResult), logLevel, string.Format("AuthenticateResult: ResultCode={0}, ErrorMessage={1}, CADN={2}, CommonName={3}, Serial={4}",
                ResultCode, ErrorMessage, CertificateAuthorityDistinguishedName, CommonName, Serial), null);
        }
    }
}
