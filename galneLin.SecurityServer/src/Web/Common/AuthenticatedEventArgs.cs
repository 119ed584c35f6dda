using System;
using galneLin.SecurityServer.Web.Services.Model;

namespace galneLin.SecurityServer.Web.Common
{
    /// <summary>
    /// Event arguments for <see cref="PkiComponent.Authenticated"/> event
    /// </summary>
    [Serializable]
    public sealed class AuthenticatedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the authenticate result.
        /// </summary>
        /// <value>The authenticate result.</value>
        public AuthenticateResult AuthenticateResult { get; internal set; }
    }
}
