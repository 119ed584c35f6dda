using System;

namespace galneLin.SecurityServer.Providers.BankID.Server
{
    /// <summary>
    /// The outcome of a BankID signing as the server handler stores it for the page.
    /// </summary>
    [Serializable]
    public sealed class VerifySignatureResult
    {
        /// <summary>"0" on success, else the client's or server's error code.</summary>
        public string Result { get; set; }
        /// <summary>True when Result is "0".</summary>
        public bool IsSuccess { get { return Result == "0"; } }
        /// <summary>The signer's common name.</summary>
        public string CommonName { get; set; }
        /// <summary>The signer's social security number.</summary>
        public string SocialSecurityNumber { get; set; }
        /// <summary>The signed data object as XML.</summary>
        public string SdoXml { get; set; }

        public override string ToString()
        {
            return string.Format("VerifySignatureResult: Result={0} CommonName={1} SocialSecurityNumber={2}", Result, CommonName, SocialSecurityNumber);
        }
    }
}
