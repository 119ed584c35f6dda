namespace galneLin.SecurityServer.Web.Controls
{
    /// <summary>
    /// The unsigned data to present the user of the sign control.
    /// </summary>
    /// <remarks>
    /// You need to specify the unsigned data either as a file, text or binary data.
    /// </remarks>
    public sealed class UnsignedData
    {
        /// <summary>
        /// At most one of these three sources is non-null at a time; each setter clears the others
        /// first.
        /// </summary>
        private string _unsignedStringData;
        private string _unsignedFilePath;
        private byte[] _unsignedBinaryData;

        public string DataDescription { get; set; }


        /// <summary>
        /// The unsigned data as a string.
        /// </summary>
        public string UnsignedStringData
        {
            get { return _unsignedStringData; }
            set
            {
                // Assigning null clears only this source and leaves any other source in place; a
                // non-null value replaces whichever source was set before.
                if (value != null) 
                {
                    RemoveData();
                }
                _unsignedStringData = value;
            }
        }


        /// <summary>
        /// The path to a file on disk containing the unsigned data.
        /// </summary>
        public string UnsignedFilePath
        {
            get { return _unsignedFilePath; }
            set
            {
                if (value != null)
                {
                    RemoveData();
                }
                _unsignedFilePath = value;
            }
        }


        /// <summary>
        /// The unsigned data as a binary array.
        /// </summary>
        public byte[] UnsignedBinaryData
        {
            get { return _unsignedBinaryData; }
            set
            {
                if (value != null)
                {
                    RemoveData();
                }
                _unsignedBinaryData = value;
            }
        }


        /// <summary>
        /// Set the mime type of the unsigned data.
        /// </summary>
        public string UnsignedDataMimeType { get; set; }


        /// <summary>
        /// Path to an XSL stylesheet. The unsigned data will be transformed using this stylsheet
        /// and shown as a user friendly document before signing.
        /// </summary>
        public string XslFilePath { get; set; }


        internal UnsignedData()
        {
        }


        /// <summary>
        /// A zero-length array or empty string counts as no data, even though the setters store it.
        /// </summary>
        internal bool ContainsUnsignedData()
        {
            bool notNullNotEmptyBinaryData = UnsignedBinaryData != null && UnsignedBinaryData.Length != 0;
            bool notNullNotEmptyStringData = !string.IsNullOrEmpty(UnsignedStringData);
            bool notNullNotEmptyFilePath = !string.IsNullOrEmpty(UnsignedFilePath);

            bool dataExists = notNullNotEmptyBinaryData || notNullNotEmptyStringData || notNullNotEmptyFilePath;

            return dataExists;
        }


        private void RemoveData()
        {
            _unsignedBinaryData = null;
            _unsignedStringData = null;
            _unsignedFilePath = null;
        }
    }
}
