using System;
using log4net;
using log4net.Core;

namespace galneLin.SecurityServer.Providers.BankID.Logging
{
    /// <summary>
    /// A failed call to BankID's server library. It logs itself at the given level when created.
    /// </summary>
    [Serializable]
    public sealed class BankIDCServerException : Exception
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(BankIDCServerException).FullName);

        /// <summary>
        /// Creates and logs the exception.
        /// </summary>
        /// <param name="source">Name of the class that failed.</param>
        /// <param name="message">What failed, with the library's recent error.</param>
        /// <param name="errorCode1">First level error code, e.g. ErrorCodes.ERRORCODE1_D100.</param>
        /// <param name="errorCode2">Second level error code, e.g. "[ERR2=22049]".</param>
        /// <param name="innerException">The cause, if any.</param>
        /// <param name="logLevel">Level to log at.</param>
        /// <param name="result">The library's return code.</param>
        /// <param name="key">The transaction's "key" info item, if any.</param>
        public BankIDCServerException(string source, string message, string errorCode1, string errorCode2, Exception innerException, Level logLevel, int result, string key)
            : base(message, innerException)
        {
            Source = source;
            ErrorCode1 = errorCode1;
            ErrorCode2 = errorCode2;
            Result = result;
            Key = key;
            log.Logger.Log(typeof(BankIDCServerException), logLevel ?? Level.Error, string.Format("{0}{1} {2}: {3} (result={4}, key={5})", errorCode1, errorCode2, source, message, result, key), innerException);
        }

        /// <summary>First level error code.</summary>
        public string ErrorCode1 { get; private set; }
        /// <summary>Second level error code.</summary>
        public string ErrorCode2 { get; private set; }
        /// <summary>The library's return code.</summary>
        public int Result { get; private set; }
        /// <summary>The transaction's key, or null.</summary>
        public string Key { get; private set; }
    }
}
