using System;
using System.Web;

namespace galneLin.SecurityServer.Providers.BankID.Server
{
    /// <summary>
    /// What the page and the server handler share about one BankID operation, kept in the ASP.NET
    /// session under the operation's sid.
    /// </summary>
    [Serializable]
    public sealed class SessionData
    {
        /// <summary>The page the client returns to.</summary>
        public string NextUrl { get; set; }
        /// <summary>True once the handler has stored a result.</summary>
        public bool IsCompleted { get; set; }
        /// <summary>The result of an authentication.</summary>
        public AuthenticateClientResult AuthenticateClientResult { get; set; }
        /// <summary>The result of a signing.</summary>
        public VerifySignatureResult VerifySignatureResult { get; set; }
        /// <summary>The data to sign.</summary>
        public IUnsignedDataSource UnsignedDataSource { get; set; }

        /// <summary>
        /// The data stored under sid. When there is none: throws if mustExist, else stores and
        /// returns a new one.
        /// </summary>
        public static SessionData GetInstance(string sid, bool mustExist)
        {
            if (string.IsNullOrEmpty(sid)) throw new ArgumentNullException("sid");
            SessionData data = HttpContext.Current.Session[sid] as SessionData;
            if (data == null)
            {
                if (mustExist) throw new InvalidOperationException("No BankID session data found for sid: " + sid);
                data = new SessionData();
                HttpContext.Current.Session[sid] = data;
            }
            return data;
        }

        /// <summary>
        /// Removes the data stored under sid; does nothing for an empty sid.
        /// </summary>
        public static void ClearAll(string sid)
        {
            if (!string.IsNullOrEmpty(sid) && HttpContext.Current != null && HttpContext.Current.Session != null)
                HttpContext.Current.Session.Remove(sid);
        }
    }
}
