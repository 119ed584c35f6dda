using System;

namespace galneLin.SecurityServer.Web.Common
{
    /// <summary>
    /// Event arguments for error events
    /// </summary>
    [Serializable]
    public sealed class ErrorEventArgs : System.EventArgs
    {
        /// <summary>
        /// No default value is assigned, so handlers see null until whoever raises the event sets
        /// it.
        /// </summary>
        private Exception exception;

        /// <summary>
        /// Gets or sets the execption related to the error
        /// </summary>
        /// <value>The execption.</value>
        public Exception Exception
        {
            get { return exception; }
            set { exception = value; }
        }
    }
}
