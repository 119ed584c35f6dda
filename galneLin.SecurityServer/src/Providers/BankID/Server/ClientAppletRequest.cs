using System;

namespace galneLin.SecurityServer.Providers.BankID.Server
{
    /// <summary>
    /// One message from the BankID client to the server handler.
    /// </summary>
    internal sealed class ClientAppletRequest
    {
        /// <summary>The client's encrypted session key.</summary>
        public string EncKey { get; set; }
        /// <summary>The client's encrypted data.</summary>
        public string EncData { get; set; }
        /// <summary>The client's authentication of the data.</summary>
        public string EncAuth { get; set; }
        /// <summary>The operation as the client named it, e.g. "initAuth".</summary>
        public string OperationString { get; set; }
        /// <summary>The operation the handler mapped OperationString to.</summary>
        public ClientOperations Operation { get; set; }
        /// <summary>The BankID session id.</summary>
        public string Sid { get; set; }
        /// <summary>The configuration section the page used.</summary>
        public string ConfigurationSectionName { get; set; }
        /// <summary>The client's error code, for HandleError.</summary>
        public string ErrorCode { get; set; }

        public override string ToString()
        {
            return string.Format("ClientAppletRequest: Operation={0} ({1}) Sid={2} Section={3} EncKey={4} EncData={5} EncAuth={6} ErrorCode={7}", OperationString, Operation, Sid, ConfigurationSectionName, EncKey, EncData, EncAuth, ErrorCode);
        }
    }
}
