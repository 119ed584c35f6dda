using System;
using galneLin.SecurityServer.Web.Services.Model;

namespace galneLin.SecurityServer.Web.Common
{
    /// <summary>
    /// Event arguments for <see cref="PkiComponent.Signed"/> event
    /// </summary>
    [Serializable]
    public sealed class SignedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the sign result.
        /// </summary>
        /// <value>The sign result.</value>
        public SignResult SignResult { get; internal set; }

        /// <summary>
        /// Internal only. The result is pre-created so handlers get a non-null SignResult unless
        /// assembly code replaces it.
        /// </summary>
        internal SignedEventArgs()
        {
            SignResult = new SignResult();
        }
    }
}
