using galneLin.SecurityServer.Providers.BankID.Common;
using log4net;

namespace galneLin.SecurityServer.Providers.BankID.Server.Handlers
{
    /// <summary>
    /// The client's verifyAuth: verifies it, stores the AuthenticateClientResult with the
    /// certificate's fields and the numbers, marks the session completed and sends the client on
    /// to the next url.
    /// </summary>
    internal sealed class VerifyAuthenticationHandler : IHandler
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(VerifyAuthenticationHandler).FullName);

        public string Handle(ClientAppletRequest request)
        {
            log.Debug("Handle() start");
            SessionData session = SessionData.GetInstance(request.Sid, true);
            Facade facade = Facade.GetInstance(request.ConfigurationSectionName);
            // One request at a time on the Facade: its native session holds the info items.
            lock (facade)
            {
                try
                {
                    InitializeAuthenticationHandler.AskForNumbers(facade);
                    facade.VerifyTransactionRequest(request);

                    AuthenticateClientResult result = new AuthenticateClientResult();
                    facade.PopulateCertificateInfo(result, facade.GetInfoItem(Constants.QSPARAMNAME_PKCS7));
                    result.SocialSecurityNumber = facade.GetInfoItem(Constants.BIDINFOITEMKEY_SOCIALNO);
                    result.AccountNumber = facade.GetInfoItem(Constants.BIDINFOITEMKEY_ACCOUNTNO);
                    result.OrganisationNumber = facade.GetInfoItem(Constants.BIDINFOITEMKEY_ORGANISATIONNO);
                    result.Result = "0";

                    facade.SetInfoItem(Constants.BIDINFOITEMKEY_NEXTURL, session.NextUrl);
                    string response = facade.VerifyTransactionResponse();
                    session.AuthenticateClientResult = result;
                    session.IsCompleted = true;
                    log.Debug("Handle() end");
                    return response;
                }
                finally
                {
                    facade.RemoveInfoItems();
                }
            }
        }
    }
}
