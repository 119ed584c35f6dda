// Stand-in for Buypass's COM client COMIRILib: the security service, which identifies the card
// holder of a session. The card holder is what the tester typed into the stand-in applet (see
// ClientSetup.cs), carried on the applet's OK url into the current request's query string.
// Error codes: 0 ok, 1 session of another merchant, 2 aborted (no identity from the client),
// 3 session timed out (older than 10 minutes), 4 no session, 6 unknown technology.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace COMIRILib
{
    public interface IRISecurityService
    {
        void setMerchantId(string merchantId);
        IRIIdentityCollection secureIdentify(IRISessionCollection session);
    }

    public class IRISecurityServiceClass : IRISecurityService
    {
        private static readonly TimeSpan SessionTimeout = TimeSpan.FromMinutes(10);
        private string merchantId;

        public void setMerchantId(string merchantId)
        {
            this.merchantId = merchantId;
        }

        public IRIIdentityCollection secureIdentify(IRISessionCollection session)
        {
            var s = session as IRISessionCollectionClass;
            if (s == null || string.IsNullOrEmpty(s.SessionId))
                return new Identity(4, "No session");
            if (s.MerchantId != merchantId)
                return new Identity(1, "Session belongs to another merchant");
            if (DateTime.UtcNow - s.OpenedUtc > SessionTimeout)
                return new Identity(3, "Session timed out");

            var query = HttpContext.Current == null ? null : HttpContext.Current.Request.QueryString;
            if (query == null || string.IsNullOrEmpty(query["bpid"]))
                return new Identity(2, "Aborted: no identity from the client");
            int tech;
            if (!int.TryParse(query["bptech"], out tech) || (tech != 1 && tech != 2))
                return new Identity(6, "Unknown technology " + query["bptech"]);

            var id = new Identity(0, null);
            id.Tech = tech;
            id.PersonId = query["bpid"];
            id.FirstName = query["bpfirst"];
            id.LastName = query["bplast"];
            id.CommonName = (id.FirstName + " " + id.LastName).Trim();
            using (var sha = SHA1.Create())
                id.Serial = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(id.PersonId)), 0, 8).Replace("-", "");
            id.CADN = "CN=Buypass Stand-in CA, O=Buypass Stand-in, C=NO";
            return id;
        }
    }

    public interface IRIIdentityCollection
    {
        int getErrorCode();
        string getErrorMessage();
        int getSelectedTech();
        string getCADN();
        string getCommonName();
        string getPersonId();
        string getSerial();
        string getFirstName();
        string getLastName();
    }

    internal class Identity : IRIIdentityCollection
    {
        private readonly int errorCode;
        private readonly string errorMessage;
        internal int Tech;
        internal string CADN, CommonName, PersonId, Serial, FirstName, LastName;

        internal Identity(int errorCode, string errorMessage)
        {
            this.errorCode = errorCode;
            this.errorMessage = errorMessage;
        }

        public int getErrorCode() { return errorCode; }
        public string getErrorMessage() { return errorMessage; }
        public int getSelectedTech() { return Tech; }
        public string getCADN() { return CADN; }
        public string getCommonName() { return CommonName; }
        public string getPersonId() { return PersonId; }
        public string getSerial() { return Serial; }
        public string getFirstName() { return FirstName; }
        public string getLastName() { return LastName; }
    }
}
