/*
 * Serializable holders for the data to be signed. GetUnsignedDataSource fills an UnsignedData with
 * the bytes, MIME type, description and optional XSL text, then wraps it in an UnsignedDataSource
 * that is stored in BankID server session data for the current sid.
 */
using System;
using galneLin.SecurityServer.Providers.BankID.Server;

namespace galneLin.SecurityServer.Web.Controls.Screens.BankID
{
    
    [Serializable]
    internal sealed class UnsignedData : IUnsignedData
    {
        private string _dataDescription;
        public string DataDescription
        {
            get { return _dataDescription; }
            set { _dataDescription = value; }
        }
        
        private string _xsl;
        public string Xsl
        {
            get
            {
                return _xsl;
            }
            set
            {
                _xsl = value;
            }
        }

        private string _mimeType;
        public string MimeType
        {
            get
            {
                return _mimeType;
            }
            set
            {
                _mimeType = value;
            }
        }

        /// <summary>
        /// Holds the bytes to sign, taken from string data, a file or binary data.
        /// </summary>
        private byte[] _contract;
        public byte[] Contract
        {
            get
            {
                return _contract;
            }
            set
            {
                _contract = value;
            }
        }
    }
    
    [Serializable]
    internal sealed class UnsignedDataSource : IUnsignedDataSource
    {
        /// <summary>
        /// Typed as the interface, so any IUnsignedData implementation can be held.
        /// </summary>
        private IUnsignedData _unsignedData;
        public IUnsignedData UnsignedData
        {
            get
            {
                return _unsignedData;
            }
            set
            {
                _unsignedData = value;
            }
        }
    }
}
