using System;
using System.Web;
using System.Web.SessionState;
using galneLin.SecurityServer.Providers.BankID.Common;
using galneLin.SecurityServer.Providers.BankID.Server.Handlers;
using log4net;

namespace galneLin.SecurityServer.Providers.BankID.Server
{
    /// <summary>
    /// The HTTP handler the BankID client talks to (registered in web.config as
    /// "galneLin.SecurityServer.Providers.BankID.Server.Handler,galneLin.SecurityServer"). It reads
    /// the client's message, hands it to the IHandler of its operation and writes the answer.
    /// </summary>
    public sealed class Handler : IHttpHandler, IRequiresSessionState
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Handler).FullName);

        /// <summary>Cookie set by Screen.SetSidCookie.</summary>
        private const string SID_COOKIE = "___sswcsbacssid";
        /// <summary>Cookie set by Screen.SetConfigurationSectionNameCookie.</summary>
        private const string CONFIGURATIONSECTIONNAME_COOKIE = "___sswcsbacscfgnm";

        /// <summary>
        /// The handler keeps no state, so one instance serves every request.
        /// </summary>
        public bool IsReusable { get { return true; } }

        /// <summary>
        /// Answers one client message: 200 with the operation's answer, or 500 with "status=ERROR"
        /// and the error's message.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            log.Debug("ProcessRequest() start");
            string response;
            try
            {
                ClientAppletRequest request = ReadRequest(context.Request);
                log.DebugFormat("ProcessRequest({0})", request);
                response = GetHandler(request.Operation).Handle(request);
            }
            catch (Exception ex)
            {
                log.Error("ProcessRequest() failed: " + ex.Message, ex);
                context.Response.StatusCode = 500;
                response = Constants.QSPARAMNAME_STATUS + "=ERROR\nerror=" + ex.Message.Replace("\n", " ") + "\n";
            }
            context.Response.ContentType = "text/plain";
            context.Response.Write(response);
            log.Debug("ProcessRequest() end");
        }

        private static ClientAppletRequest ReadRequest(HttpRequest http)
        {
            ClientAppletRequest request = new ClientAppletRequest();
            request.OperationString = Param(http, "operation");
            request.Operation = ToOperation(request.OperationString);
            request.EncKey = Param(http, "encKey");
            request.EncData = Param(http, "encData");
            request.EncAuth = Param(http, "encAuth");
            request.ErrorCode = Param(http, Constants.QSPARAMNAME_ERRCODE);
            // A sid given with the message wins over the cookie, which holds only the latest sid.
            request.Sid = Param(http, Constants.BIDINFOITEMKEY_SID) ?? Cookie(http, SID_COOKIE);
            request.ConfigurationSectionName = Cookie(http, CONFIGURATIONSECTIONNAME_COOKIE);
            return request;
        }

        private static string Param(HttpRequest http, string name)
        {
            return http.Form[name] ?? http.QueryString[name];
        }

        private static string Cookie(HttpRequest http, string name)
        {
            HttpCookie cookie = http.Cookies[name];
            return cookie == null || cookie.Value == string.Empty ? null : cookie.Value;
        }

        /// <summary>
        /// Maps the client's operation name to ClientOperations; an unknown name gives Undefined.
        /// </summary>
        internal static ClientOperations ToOperation(string operation)
        {
            switch (operation)
            {
                case "initAuth": return ClientOperations.InitializeAuthentication;
                case "verifyAuth": return ClientOperations.VerifyAuthentication;
                case "initSign": return ClientOperations.InitializeSign;
                case "verifySign": return ClientOperations.VerifySignature;
                case "handleError": return ClientOperations.HandleError;
                default: return ClientOperations.Undefined;
            }
        }

        private static IHandler GetHandler(ClientOperations operation)
        {
            switch (operation)
            {
                case ClientOperations.InitializeAuthentication: return new InitializeAuthenticationHandler();
                case ClientOperations.VerifyAuthentication: return new VerifyAuthenticationHandler();
                case ClientOperations.InitializeSign: return new InitializeSignHandler();
                case ClientOperations.VerifySignature: return new VerifySignatureHandler();
                case ClientOperations.HandleError: return new HandleErrorHandler();
                default: throw new ArgumentException("Unknown BankID client operation.", "operation");
            }
        }
    }
}
