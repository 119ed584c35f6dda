using System;
using log4net;
using log4net.Core;

namespace galneLin.SecurityServer.Providers.Buypass
{
    /// <summary>
    /// A Buypass failure with its two error codes; logs itself at the given level when created.
    /// </summary>
    [Serializable]
    public sealed class BuypassException : Exception
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(BuypassException).FullName);

        /// <summary>
        /// Main error code, one of <see cref="ErrorCodes" />.
        /// </summary>
        public string ErrorCode1 { get; private set; }

        /// <summary>
        /// Detail error code, e.g. "[ERR2=22010]".
        /// </summary>
        public string ErrorCode2 { get; private set; }

        /// <summary>
        /// Optional extra details.
        /// </summary>
        public string Details { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BuypassException" /> class.
        /// </summary>
        public BuypassException(string source, string message, string errorCode1, string errorCode2, string details, ExceptionLogLevels logLevel)
            : this(source, message, errorCode1, errorCode2, details, logLevel, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BuypassException" /> class.
        /// </summary>
        public BuypassException(string source, string message, string errorCode1, string errorCode2, string details, ExceptionLogLevels logLevel, Exception innerException)
            : base(message, innerException)
        {
            Source = source;
            ErrorCode1 = errorCode1;
            ErrorCode2 = errorCode2;
            Details = details;

            Level[] levels = { Level.Error, Level.Fatal, Level.Warn, Level.Info, Level.Debug };
            log.Logger.Log(typeof(BuypassException), levels[(int)logLevel],
                string.Format("{0} {1} {2}: {3} {4}", errorCode1, errorCode2, source, message, details), innerException);
        }
    }
}
