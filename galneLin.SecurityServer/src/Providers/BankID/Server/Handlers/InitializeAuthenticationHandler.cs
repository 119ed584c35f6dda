using galneLin.SecurityServer.Providers.BankID.Common;
using log4net;

namespace galneLin.SecurityServer.Providers.BankID.Server.Handlers
{
    /// <summary>
    /// The client's initAuth: starts the authentication, asking for the social security, account
    /// and organisation numbers.
    /// </summary>
    internal sealed class InitializeAuthenticationHandler : IHandler
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(InitializeAuthenticationHandler).FullName);

        public string Handle(ClientAppletRequest request)
        {
            log.Debug("Handle() start");
            SessionData.GetInstance(request.Sid, true);
            Facade facade = Facade.GetInstance(request.ConfigurationSectionName);
            // One request at a time on the Facade: its native session holds the info items.
            lock (facade)
            {
                try
                {
                    AskForNumbers(facade);
                    string response = facade.InitTransaction(request);
                    log.Debug("Handle() end");
                    return response;
                }
                finally
                {
                    facade.RemoveInfoItems();
                }
            }
        }

        /// <summary>
        /// Asks the client for the holder's social security, account and organisation numbers.
        /// </summary>
        internal static void AskForNumbers(Facade facade)
        {
            facade.SetInfoItem(Constants.BIDINFOITEMKEY_ADDITIONAL_SOCIALNO, "Y")
                .SetInfoItem(Constants.BIDINFOITEMKEY_ADDITIONAL_ACCOUNTNO, "Y")
                .SetInfoItem(Constants.BIDINFOITEMKEY_ADDITIONAL_ORGANISATIONNO, "Y");
        }
    }
}
