using System;
using log4net;
using log4net.Core;

namespace galneLin.SecurityServer.Providers.Buypass
{
    /// <summary>
    /// Request to authenticate the card holder of a Buypass session.
    /// </summary>
    public sealed class AuthenticateRequest : IValidate, ILoggable
    {
        /// <summary>
        /// The streamed session collection from ClientAppletResult.
        /// </summary>
        public string SessionCollection { get; set; }

        /// <summary>
        /// Throws ArgumentException when SessionCollection is empty.
        /// </summary>
        public void Validate()
        {
            if (string.IsNullOrEmpty(SessionCollection))
            {
                throw new ArgumentException("AuthenticateRequest: SessionCollection is empty.");
            }
        }

        /// <summary>
        /// Logs the request.
        /// </summary>
        public void Log(ILog log, Level logLevel)
        {
            log.Logger.Log(typeof(AuthenticateRequest), logLevel, "AuthenticateRequest: SessionCollection=" + SessionCollection, null);
        }
    }
}
