// Stand-in for Buypass's COM client COMIRILib: the session service (opens a provider session
// for a merchant and hands out the client setup for the session's client version) and the
// session collection, which streams itself to a string and is rebuilt from it.
using System;
using System.Text;

namespace COMIRILib
{
    public interface IRISessionService
    {
        void setMerchantId(string merchantId);
        IRISessionCollection openInetSession();
        IRIClientSetup getClientSetup(string version);
    }

    public class IRISessionServiceClass : IRISessionService
    {
        /// <summary>The one client version this stand-in serves.</summary>
        internal const string ClientVersion = "2.0";
        private string merchantId;

        public void setMerchantId(string merchantId)
        {
            this.merchantId = merchantId;
        }

        public IRISessionCollection openInetSession()
        {
            var session = new IRISessionCollectionClass();
            if (string.IsNullOrEmpty(merchantId))
            {
                session.ErrorCode = 1;
                session.ErrorMessage = "No merchant id set";
                return session;
            }
            session.Version = ClientVersion;
            session.MerchantId = merchantId;
            session.SessionId = Guid.NewGuid().ToString("N");
            session.OpenedUtc = DateTime.UtcNow;
            return session;
        }

        public IRIClientSetup getClientSetup(string version)
        {
            return new ClientSetup(version, version == ClientVersion);
        }
    }

    public interface IRISessionCollection
    {
        string getStreamed();
        void recreateSession(string streamed);
        string getVersion();
        int getErrorCode();
        string getErrorMessage();
    }

    public class IRISessionCollectionClass : IRISessionCollection
    {
        internal string Version, MerchantId, SessionId, ErrorMessage;
        internal int ErrorCode;
        internal DateTime OpenedUtc;

        /// <summary>Base64 of "IRI|version|session id|opened ticks (UTC)|merchant id".</summary>
        public string getStreamed()
        {
            string text = string.Join("|", "IRI", Version, SessionId, OpenedUtc.Ticks.ToString(), MerchantId);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>Throws FormatException when the text is not a streamed session.</summary>
        public void recreateSession(string streamed)
        {
            string[] parts = Encoding.UTF8.GetString(Convert.FromBase64String(streamed ?? "")).Split(new[] { '|' }, 5);
            long ticks;
            if (parts.Length != 5 || parts[0] != "IRI" || !long.TryParse(parts[3], out ticks))
                throw new FormatException("Not a streamed IRI session");
            Version = parts[1];
            SessionId = parts[2];
            OpenedUtc = new DateTime(ticks, DateTimeKind.Utc);
            MerchantId = parts[4];
            ErrorCode = 0;
            ErrorMessage = null;
        }

        public string getVersion() { return Version; }
        public int getErrorCode() { return ErrorCode; }
        public string getErrorMessage() { return ErrorMessage; }
    }
}
