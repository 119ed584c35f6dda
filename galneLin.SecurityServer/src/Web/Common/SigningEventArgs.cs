using System;
using galneLin.SecurityServer.Web.Controls;

namespace galneLin.SecurityServer.Web.Common
{
    /// <summary>
    /// Event arguments for <see cref="PkiComponent.Signing"/> event
    /// </summary>
    [Serializable]
    public sealed class SigningEventArgs : EventArgs
    {
        /// <summary>
        /// Read-only and set only by the internal constructor, so handlers can read the data but
        /// not replace it. The constructor does not reject null.
        /// </summary>
        private readonly UnsignedData _unsignedData;

        /// <summary>
        /// Gets the unsigned data.
        /// </summary>
        /// <value>The unsigned data.</value>
        public UnsignedData UnsignedData
        {
            get { return _unsignedData; }
        }

        internal SigningEventArgs(UnsignedData unsignedData)
        {
            _unsignedData = unsignedData;
        }
    }
}
