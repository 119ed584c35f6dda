using System;
using Brevity;

namespace galneLin.SecurityServer.Web.Common
{
    /// <summary>
    /// Event arguments for all security server component <see cref="EventHandler"/> invocations
    /// </summary>
    [Serializable]
    public abstract class EventArgs : System.EventArgs
    {
        /// <summary>
        /// The base class for authenticated, signed and signing event arguments, so each of those
        /// events carries the PKI provider it relates to.
        /// </summary>
        private PkiProvider pkiMethod;

        /// <summary>
        /// Gets or sets the pki method.
        /// </summary>
        /// <value>The pki method.</value>
        public PkiProvider PkiProvider
        {
            get { return pkiMethod; }
            set { pkiMethod = value; }
        }
    }
}
