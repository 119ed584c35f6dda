using System;
using log4net;
using log4net.Core;

namespace galneLin.SecurityServer.Providers.Buypass
{
    /// <summary>
    /// Request for the html of the Buypass client applet.
    /// </summary>
    public sealed class ClientAppletRequest : IValidate, ILoggable
    {
        /// <summary>
        /// Authenticate or Sign.
        /// </summary>
        public AppletType AppletType { get; set; }

        /// <summary>
        /// Applet width in pixels.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Applet height in pixels.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Where the applet sends the browser on success.
        /// </summary>
        public Uri OkUrl { get; set; }

        /// <summary>
        /// Where the applet sends the browser on failure.
        /// </summary>
        public Uri FailedUrl { get; set; }

        /// <summary>
        /// Throws ArgumentException when the size is not positive.
        /// </summary>
        public void Validate()
        {
            if (Width <= 0 || Height <= 0)
            {
                throw new ArgumentException("ClientAppletRequest: Width and Height must be positive, not " + Width + "x" + Height + ".");
            }
        }

        /// <summary>
        /// Logs the request.
        /// </summary>
        public void Log(ILog log, Level logLevel)
        {
            log.Logger.Log(typeof(ClientAppletRequest), logLevel, string.Format("ClientAppletRequest: AppletType={0}, Width={1}, Height={2}, OkUrl={3}, FailedUrl={4}",
                AppletType, Width, Height, OkUrl, FailedUrl), null);
        }
    }
}
