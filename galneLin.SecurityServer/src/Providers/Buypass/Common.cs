using System;
using System.Resources;

using log4net;
using log4net.Core;

namespace galneLin.SecurityServer.Providers.Buypass
{
    /// <summary>
    /// Interface defining method for "Validatable" objects
    /// </summary>
    public interface IValidate
    {
        /// <summary>
        /// Performs Validation
        /// </summary>
        void Validate();
    }

    /// <summary>
    /// Interface defining method for "Loggable" objects
    /// </summary>
    public interface ILoggable
    {
        /// <summary>
        /// Performs logging
        /// </summary>
        /// <param name="log">ILog instance</param>
        /// <param name="logLevel">Log4net log level</param>
        void Log(ILog log, Level logLevel);
    }

    /// <summary>
    /// Type of a buypass applet
    /// </summary>
    public enum AppletType
    {
        /// <summary>
        /// The values are set explicitly, so they stay 0 and 1 even if members are reordered or
        /// added.
        /// </summary>
        Authenticate = 0,
        Sign = 1
    }

    /// <summary>
    /// Supported exception log levels
    /// </summary>
    public enum ExceptionLogLevels
    {
        /// <summary>
        /// Error level
        /// </summary>
        Error = 0,

        /// <summary>
        /// Fatal level
        /// </summary>
        Fatal = 1,

        /// <summary>
        /// Warn level
        /// </summary>
        Warn = 2,

        /// <summary>
        /// Info level
        /// </summary>
        Info = 3,
        
        /// <summary>
        /// Debug level
        /// </summary>
        Debug = 4
    }
}
