using System;
using galneLin.SecurityServer.Providers.BankID.Common;
using log4net;

namespace galneLin.SecurityServer.Providers.BankID.Server.Handlers
{
    /// <summary>
    /// The client's initSign: starts the signing with the data SignClientScreen stored in the
    /// session (base64), its mime type, description and XSL.
    /// </summary>
    internal sealed class InitializeSignHandler : IHandler
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(InitializeSignHandler).FullName);

        public string Handle(ClientAppletRequest request)
        {
            log.Debug("Handle() start");
            IUnsignedData data = GetUnsignedData(SessionData.GetInstance(request.Sid, true), request.Sid);
            Facade facade = Facade.GetInstance(request.ConfigurationSectionName);
            // One request at a time on the Facade: its native session holds the info items.
            lock (facade)
            {
                try
                {
                    facade.SetInfoItem(Constants.QSPARAMNAME_DATA, Convert.ToBase64String(data.Contract))
                        .SetInfoItem(Constants.QSPARAMNAME_MIMETYPE, data.MimeType)
                        .SetInfoItem(Constants.BIDINFOITEMKEY_ADDITIONAL_SOCIALNO, "Y");
                    if (!string.IsNullOrEmpty(data.DataDescription)) facade.SetInfoItem(Constants.QSPARAMNAME_DATADESCRIPTION, data.DataDescription);
                    if (!string.IsNullOrEmpty(data.Xsl)) facade.SetInfoItem("xsl", data.Xsl);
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
        /// The data to sign stored for the session; throws when there is none.
        /// </summary>
        internal static IUnsignedData GetUnsignedData(SessionData session, string sid)
        {
            if (session.UnsignedDataSource == null || session.UnsignedDataSource.UnsignedData == null || session.UnsignedDataSource.UnsignedData.Contract == null)
                throw new InvalidOperationException("No data to sign found for sid: " + sid);
            return session.UnsignedDataSource.UnsignedData;
        }
    }
}
