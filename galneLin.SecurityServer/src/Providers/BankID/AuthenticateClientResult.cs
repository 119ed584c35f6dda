using System;

namespace galneLin.SecurityServer.Providers.BankID
{
    /// <summary>
    /// The outcome of a BankID authentication as the server handler stores it for the page:
    /// the result code and the client certificate's fields.
    /// </summary>
    [Serializable]
    public sealed class AuthenticateClientResult
    {
        /// <summary>"0" on success, else the client's or server's error code.</summary>
        public string Result { get; set; }
        /// <summary>True when Result is "0".</summary>
        public bool IsSuccess { get { return Result == "0"; } }
        public string IssuerName { get; set; }
        public string SubjectName { get; set; }
        public string ValidFromDate { get; set; }
        public string ValidToDate { get; set; }
        public string VersionNumber { get; set; }
        public string SerialNumber { get; set; }
        public string KeyAlgorithm { get; set; }
        public string KeySize { get; set; }
        public string UniqueId { get; set; }
        public string Originator { get; set; }
        public string BankName { get; set; }
        public string DateOfBirth { get; set; }
        public string PolicyOid { get; set; }
        public string CommonName { get; set; }
        public string SigningCertificate { get; set; }
        public string KeyUsage { get; set; }
        public string EmailAddress { get; set; }
        public string SigningTime { get; set; }
        public string SocialSecurityNumber { get; set; }
        public string AccountNumber { get; set; }
        public string OrganisationNumber { get; set; }

        public override string ToString()
        {
            return string.Format("AuthenticateClientResult: Result={0} CommonName={1} SocialSecurityNumber={2} BankName={3}", Result, CommonName, SocialSecurityNumber, BankName);
        }
    }
}
