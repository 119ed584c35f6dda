using System;
using System.Text;
using galneLin.SecurityServer.Providers.BankID.Common;
using log4net;

namespace galneLin.SecurityServer.Providers.BankID.Server.Handlers
{
    /// <summary>
    /// The client's verifySign: verifies it, builds the SDO, stores the VerifySignatureResult,
    /// marks the session completed and sends the client on to the next url.
    /// </summary>
    internal sealed class VerifySignatureHandler : IHandler
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(VerifySignatureHandler).FullName);

        /// <summary>Info items the library sets on a verified signing.</summary>
        private const string CLIENTOCSP = "ocsp", SERVERPKCS7 = "serverpkcs7", SERVEROCSP = "serverocsp";

        public string Handle(ClientAppletRequest request)
        {
            log.Debug("Handle() start");
            SessionData session = SessionData.GetInstance(request.Sid, true);
            IUnsignedData data = InitializeSignHandler.GetUnsignedData(session, request.Sid);
            Facade facade = Facade.GetInstance(request.ConfigurationSectionName);
            // One request at a time on the Facade: its native session holds the info items.
            lock (facade)
            {
                try
                {
                    facade.SetInfoItem(Constants.BIDINFOITEMKEY_ADDITIONAL_SOCIALNO, "Y");
                    facade.VerifyTransactionRequest(request);

                    string clientPkcs7 = facade.GetInfoItem(Constants.QSPARAMNAME_PKCS7);
                    AuthenticateClientResult signer = new AuthenticateClientResult();
                    facade.PopulateCertificateInfo(signer, clientPkcs7);
                    // Text is kept readable in the SDO; other data goes in as base64.
                    string sdoData = data.MimeType != null && data.MimeType.StartsWith("text/") ? Encoding.Default.GetString(data.Contract) : Convert.ToBase64String(data.Contract);

                    VerifySignatureResult result = new VerifySignatureResult();
                    result.SdoXml = facade.CreateSdo(sdoData, data.MimeType, data.DataDescription, facade.GetInfoItem(SERVERPKCS7), facade.GetInfoItem(SERVEROCSP), clientPkcs7, facade.GetInfoItem(CLIENTOCSP));
                    result.CommonName = signer.CommonName;
                    result.SocialSecurityNumber = facade.GetInfoItem(Constants.BIDINFOITEMKEY_SOCIALNO);
                    result.Result = "0";

                    facade.SetInfoItem(Constants.BIDINFOITEMKEY_NEXTURL, session.NextUrl);
                    string response = facade.VerifyTransactionResponse();
                    session.VerifySignatureResult = result;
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
