using System;
using System.Resources;
using System.Web;
using System.Web.UI;
using System.Runtime.Remoting.Lifetime;

namespace galneLin.SecurityServer.Providers.BankID.Server
{
    /// <summary>
    /// Source of the data to be signed.
    /// </summary>
    public interface IUnsignedDataSource
    {
        /// <summary>
        /// The property has only a getter, but the returned object's members are settable. Callers
        /// can still change its contents.
        /// </summary>
        IUnsignedData UnsignedData { get; }
    }

    /// <summary>
    /// Data to be signed. Corresponds to attributes of SDO (signed data object).
    /// </summary>
    public interface IUnsignedData
    {
        /// <summary>
        /// Data to be signed.
        /// </summary>
        byte[] Contract { get; set; }

        /// <summary>
        /// Mime type of data.
        /// </summary>
        string MimeType { get; set; }

        /// <summary>
        /// String description of data (eg. filename).
        /// </summary>
        string DataDescription { get; set; }

        /// <summary>
        /// A xslt by which a signed sdo should be rendered when XML signs the data
        /// </summary>
        string Xsl { get; set; }
    }
}
