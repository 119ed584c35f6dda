using log4net;
using log4net.Core;

namespace galneLin.SecurityServer.Providers.Buypass
{
    /// <summary>
    /// The applet html and the streamed session to hand back in AuthenticateRequest.
    /// </summary>
    public sealed class ClientAppletResult : ILoggable
    {
        /// <summary>
        /// Html to write to the page.
        /// </summary>
        public string ClientApplet { get; set; }

        /// <summary>
        /// The streamed Buypass session collection.
        /// </summary>
        public string SessionCollection { get; set; }

        /// <summary>
        /// Logs the result.
        /// </summary>
        public void Log(ILog log, Level logLevel)
        {
            log.Logger.Log(typeof(ClientAppletResult), logLevel, string.Format("ClientAppletResult: ClientApplet length={0}, SessionCollection={1}",
                ClientApplet == null ? 0 : ClientApplet.Length, SessionCollection), null);
        }
    }
}
