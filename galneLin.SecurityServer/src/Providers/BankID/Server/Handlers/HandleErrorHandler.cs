using galneLin.SecurityServer.Providers.BankID.Common;
using log4net;

namespace galneLin.SecurityServer.Providers.BankID.Server.Handlers
{
    /// <summary>
    /// The client's error report: its error code (9001 user aborted, 5001 timeout ...) becomes a
    /// failed result for the session's operation (signing when data to sign is stored, else
    /// authentication), and the session is completed.
    /// </summary>
    internal sealed class HandleErrorHandler : IHandler
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(HandleErrorHandler).FullName);

        public string Handle(ClientAppletRequest request)
        {
            log.Debug("Handle() start");
            SessionData session = SessionData.GetInstance(request.Sid, true);
            // A missing code, or "0", must not read as success.
            string code = string.IsNullOrEmpty(request.ErrorCode) || request.ErrorCode == "0" ? "-1" : request.ErrorCode;
            if (code == ErrorCodes.USER_ABORTED)
                log.InfoFormat("User aborted, sid={0}", request.Sid);
            else if (code == ErrorCodes.BACKEND_COM_TIMEOUT)
                log.WarnFormat("Client timed out, sid={0}", request.Sid);
            else
                log.ErrorFormat("Client error {0}, sid={1}", code, request.Sid);

            if (session.UnsignedDataSource != null)
            {
                VerifySignatureResult result = new VerifySignatureResult();
                result.Result = code;
                session.VerifySignatureResult = result;
            }
            else
            {
                AuthenticateClientResult result = new AuthenticateClientResult();
                result.Result = code;
                session.AuthenticateClientResult = result;
            }
            session.IsCompleted = true;
            log.Debug("Handle() end");
            return Constants.QSPARAMNAME_STATUS + "=OK\n" + Constants.BIDINFOITEMKEY_NEXTURL + "=" + session.NextUrl + "\n";
        }
    }
}
