/*
 * Wraps the Buypass COM library for a two-step exchange: GetClientApplet builds the HTML for the
 * browser applet, and Authenticate later checks what that applet sent back. The constructor reads
 * the merchant ID, which both steps pass to the COM services. GetClientApplet opens or reuses an
 * internet session. It then sets width/height-derived parameters and fetches a client setup for
 * the session's version, caching it in a static collection. It returns the applet text together
 * with the session serialized to a string. The caller must hand that string back in the
 * AuthenticateRequest, because Authenticate rebuilds the session only from it before calling
 * secureIdentify. Each remote call is timed and logged as a success or failure performance code.
 */
using System;
using System.Globalization;
using COMIRILib;
using Brevity;
using log4net;
using log4net.Core;

namespace galneLin.SecurityServer.Providers.Buypass
{
    /// <summary>
    /// The service that makes it easy to use the Buypass security service provided 
    /// from within .NET
    /// Makes heavy use of COM (COMIRILib)
    /// </summary>
    public sealed class Service
    {
        private static readonly ILog log = LogManager.GetLogger(typeof (Service).FullName);

        /// <summary>
        /// Cache of client setups keyed by the session version. Being static, it is shared by every
        /// Service instance in the AppDomain, so a setup fetched once for a version is reused by
        /// later instances; only InitializeClientSetup adds to it.
        /// </summary>
        static readonly ClientSetupCollection clientSetupCollection = new ClientSetupCollection();

        /// <summary>
        /// Created lazily by EnsureSessionService, and the merchant ID is set on it only at
        /// creation, so one instance keeps one configured session service.
        /// </summary>
        private IRISessionService SessionService { get; set; }
        private string MerchantID { get; set; }
        /// <summary>
        /// Set either by InitializeSessionCollection (applet path) or by RecreateSessionCollection
        /// (authenticate path); GetClientSetup, ContainsClientSetup, InitializeClientSetup and
        /// BuildClientSetupParameter all read it, so it must be non-null before they run.
        /// </summary>
        private IRISessionCollection SessionCollection { get; set; }

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Service" /> class.
        /// </summary>
        /// <param name="configurationSectionName">
        /// Name of the configuration section name in a file specified by <see cref="AppDomain.SetupInformation" /> containing the required e.g. username/password.
        /// Similar to the appSeting</param>
        /// <exception cref="System.Configuration.ConfigurationErrorsException">thrown in case of inconsistent configuration file.</exception>
        public Service(string configurationSectionName)
        {
            // A null or empty name falls back to the "SecurityServer" section.
            if (string.IsNullOrEmpty(configurationSectionName))
                configurationSectionName = "SecurityServer";

            // The "as" cast means a section of some other type yields null and is reported the
            // same way as an absent section.
            var config = System.Configuration.ConfigurationManager.GetSection(configurationSectionName) as Config;
            if (config == null)
            {
                throw new System.Configuration.ConfigurationErrorsException(
                    "Missing configuration section {0}".FormatWith(configurationSectionName));
            }

            if (config.Buypass == null)
            {
                throw new System.Configuration.ConfigurationErrorsException(
                    "Configuration section {0} is missing element 'Buypass'".FormatWith(configurationSectionName));
            }

            // Required up front because EnsureSessionService and Authenticate both pass it to the
            // COM services.
            if (string.IsNullOrEmpty(config.Buypass.MerchantID))
            {
                throw new System.Configuration.ConfigurationErrorsException(
                    "Missing configuration MerchantID.");
            }

            MerchantID = config.Buypass.MerchantID;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Get the html text that must be written to the response object. 
        /// It will trigger the OCX component in a web page to download and install the required client-applet.
        /// The method loads a clientsetup object based on the version stated in the sessioncollection.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>
        /// The html text destined to the browser
        /// </returns>
        /// <exception cref="ArgumentNullException">thrown in case the parameter is missing.</exception>
        /// <exception cref="BuypassException">thrown in case of no response from the Buypass server,
        /// unknown merchantID, authentication error or communication breakdown.</exception>
        public ClientAppletResult GetClientApplet(ClientAppletRequest request)
        {
            log.Debug(@"GetClientApplet() start");

            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            request.Log(log, Level.Debug);
            request.Validate();

            // If created on previous postback
            EnsureSessionCollection();

            // Must follow EnsureSessionCollection, since the parameter object is bound to
            // SessionCollection through setSession.
            IRISetupParam clientSetupParameter = BuildClientSetupParameter(request);

            // If created on previous postback of a specific version
            EnsureClientSetup();

            // GetAppletTextHelper reaches GetClientSetup, which runs EnsureClientSetup again;
            // since the setup was just ensured, that second call only finds it in the cache.
            string appletText = GetAppletTextHelper(clientSetupParameter, request);

            ClientAppletResult result = new ClientAppletResult();
            result.ClientApplet = appletText;
            // The streamed session is the only state Authenticate gets back, so the caller must
            // keep this string and return it as AuthenticateRequest.SessionCollection.
            result.SessionCollection = SessionCollection.getStreamed();

            result.Log(log, Level.Debug);

            log.Debug(@"GetClientApplet() end");

            return result;
        }

        /// <summary>
        /// Validate the authentication data supplied by the Applet, either through ocx or html security
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>
        /// Information about the authentication, if successful
        /// </returns>
        /// <exception cref="ArgumentNullException">thrown in case the parameter is missing.</exception>
        /// <exception cref="BuypassException">thrown in case of no response from the Buypass server,
        /// unknown merchantID, authentication error or communication breakdown.</exception>
        public AuthenticateResult Authenticate(AuthenticateRequest request)
        {
            log.Debug(@"Authenticate() start");

            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            request.Log(log, Level.Debug);
            request.Validate();

            try
            {
                // Always replaces any session held by this instance with one rebuilt from the
                // request string.
                RecreateSessionCollection(request.SessionCollection);

                if (SessionCollection == null)
                {
                    throw new BuypassException("galneLin.SecurityServer.Providers.Buypass.Service",
                        "No SessionCollection associated with the current HTTP session.",
                        ErrorCodes.ERRORCODE1_D100, "[ERR2=22009]", null, ExceptionLogLevels.Error);
                }

                // Unlike SessionService, a new security service is created and given the merchant
                // ID on every call.
                IRISecurityService securityService = new IRISecurityServiceClass();

                securityService.setMerchantId(MerchantID);

                // The timer brackets only secureIdentify, so the logged time is that of the remote
                // identification alone.
                Timer timer = new Timer();
                timer.Start();

                IRIIdentityCollection collection = securityService.secureIdentify(SessionCollection);

                TimeSpan timeSpan = timer.End();

                AuthenticateResult result = new AuthenticateResult();

                // ResultCode comes from the collection's error code, and the IsSuccess check that
                // follows is read after it is set.
                result.ResultCode = collection.getErrorCode();

                if (result.IsSuccess)
                {
                    log.Info(PerformanceCodes.GetPerformanceCodeWithElapsedTime(
                        PerformanceCodes.PERFORMANCECODE_PROCESSTIME_BUYPASSIPS_AUTHENTICATE_SUCCESS,
                        timeSpan.TotalMilliseconds));

                    // On success, only a selected technology value of 2 fills the identity fields.
                    // Any other value overwrites ResultCode with 1001 and sets a message, so the
                    // caller receives a failure even though the remote call succeeded.
                    if (collection.getSelectedTech() == 2)
                    {
                        log.Debug("Authenticated with PKI");

                        result.CertificateAuthorityDistinguishedName = collection.getCADN();
                        result.CommonName = collection.getCommonName();
                        result.SocialSecurityNumber = collection.getPersonId();
                        result.Serial = collection.getSerial();
                        result.FirstName = collection.getFirstName();
                        result.LastName = collection.getLastName();
                    }
                    else
                    {
                        log.Debug("Authenticated with BID (uaktiverte Norsk Tipping kort). Returning error.");
                        result.ResultCode = 1001;
                        result.ErrorMessage = "Authenticated with BID (uaktiverte Norsk Tipping kort).";
                    }
                }
                else
                {
                    log.Info(PerformanceCodes.GetPerformanceCodeWithElapsedTime(
                        PerformanceCodes.PERFORMANCECODE_PROCESSTIME_BUYPASSIPS_AUTHENTICATE_FAIL,
                        timeSpan.TotalMilliseconds));

                    // On failure the collection's own error code stays in ResultCode and its
                    // message is copied alongside.
                    result.ErrorMessage = collection.getErrorMessage();
                }

                result.Log(log, Level.Debug);

                log.Debug(@"Authenticate() end");

                return result;
            }
            catch (BuypassException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                throw new BuypassException("galneLin.SecurityServer.Providers.Buypass.Service",
                    "Generic error: " + ex.Message, ErrorCodes.ERRORCODE1_D100,
                    "[ERR2=22010]", null, ExceptionLogLevels.Error, ex);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Any failure while rebuilding the session, including one raised by the COM call, becomes
        /// a BuypassException 22028 carrying the original exception.
        /// </summary>
        private void RecreateSessionCollection(string streamedSessionCollection)
        {
            try
            {
                log.Debug(@"RecreateSessionCollection() start");

                // Create a new COMIRILib.IRISessionCollectionClass session and put the passed session into the
                // session collection.
                SessionCollection = new IRISessionCollectionClass();
                SessionCollection.recreateSession(streamedSessionCollection);

                log.Debug(@"RecreateSessionCollection() end");
            }
            catch (System.Exception ex)
            {
                throw new BuypassException("galneLin.SecurityServer.Providers.Buypass.Service",
                    "Failed to recreate the Buypass SessionCollection: " + ex.Message,
                    ErrorCodes.ERRORCODE1_D150, "[ERR2=22028]", null, ExceptionLogLevels.Error, ex);
            }
        }

        /// <summary>
        /// Ensures a setup exists for the session's version and then reads it from the static
        /// cache; a null from the cache is reported as 22008 together with the version.
        /// </summary>
        private IRIClientSetup GetClientSetup()
        {
            log.Debug(@"GetClientSetup() start");

            EnsureClientSetup();

            //Load the correct Buypass Client software version.
            IRIClientSetup clientSetup = clientSetupCollection.Get(SessionCollection.getVersion());

            if (clientSetup == null)
            {
                throw new BuypassException("galneLin.SecurityServer.Providers.Buypass.Service",
                    "No ClientSetupCollection associated with the version in the SessionCollection: " + SessionCollection.getVersion(),
                    ErrorCodes.ERRORCODE1_D100, "[ERR2=22008]", null, ExceptionLogLevels.Error);
            }

            log.Debug(@"GetClientSetup() end");

            return clientSetup;
        }

        /// <summary>
        /// Reads the version from SessionCollection, so it needs the session to be set first.
        /// </summary>
        private bool ContainsClientSetup()
        {
            return clientSetupCollection.ContainsClientSetupForVersion(SessionCollection.getVersion());
        }

        //Returns a Buypass.IRISetupParam that contains the SessionCollection, and params used for the 
        //Buypass client.
        private IRISetupParam BuildClientSetupParameter(ClientAppletRequest request)
        {
            // Builds the parameter set for the applet template; each value is passed as a string.
            log.Debug(@"BuildClientSetupParameter() start");

            IRISetupParam clientSetupParameter = new IRISetupParamClass();

            // Derived values for width 300 and height 200: WIDTH "300", HEIGHT "200", W_plus_5
            // "305", W_minus_5 "295", H_minus_5 "195", H_minus_48 "152", H_minus_78 "122". Nothing
            // bounds the inputs, so height 50 gives H_minus_78 "-28".
            var width = request.Width;
            var height = request.Height;

            clientSetupParameter.addParam("WIDTH", width.ToString(CultureInfo.InvariantCulture));
            clientSetupParameter.addParam("HEIGHT", height.ToString(CultureInfo.InvariantCulture));
            clientSetupParameter.addParam("W_plus_5", Convert.ToString(width + 5, CultureInfo.InvariantCulture));
            clientSetupParameter.addParam("W_minus_5", "" + (width - 5));
            clientSetupParameter.addParam("H_minus_5", "" + (height - 5));
            clientSetupParameter.addParam("H_minus_48", "" + (height - 48));
            clientSetupParameter.addParam("H_minus_78", "" + (height - 78));
            // Both targets are always "_self". The matching URLs below are added only when the
            // request supplies them, so a null URL leaves its parameter out entirely.
            clientSetupParameter.addParam("STARTUP_OK_TARGET", "_self");
            clientSetupParameter.addParam("STARTUP_FAILED_TARGET", "_self");

            if (request.OkUrl != null)
            {
                clientSetupParameter.addParam("STARTUP_OK_URL", request.OkUrl.ToString());
            }

            if (request.FailedUrl != null)
            {
                clientSetupParameter.addParam("STARTUP_FAILED_URL", request.FailedUrl.ToString());
            }

            // Attaches the current session so the generated applet text is tied to it; this needs
            // SessionCollection to be non-null.
            clientSetupParameter.setSession(SessionCollection);

            log.Debug(@"BuildClientSetupParameter() end");

            return clientSetupParameter;
        }

        private void EnsureSessionCollection()
        {
            // Opens a new internet session only on the first call for this instance; later calls
            // reuse the held session.
            if (SessionCollection == null)
            {
                InitializeSessionCollection();
            }
        }

        private void EnsureClientSetup()
        {
            if (!ContainsClientSetup())
            {
                InitializeClientSetup();
            }
        }

        private void EnsureSessionService()
        {
            log.Debug(@"EnsureSessionService() start");

            // Creates and configures the COM session service once per instance. Both
            // InitializeSessionCollection and InitializeClientSetup call this first.
            if (SessionService == null)
            {
                SessionService = new IRISessionServiceClass();

                //if the service is still not initialized, there is a problem.
                if (SessionService == null)
                {
                    throw new BuypassException("galneLin.SecurityServer.Providers.Buypass.Service",
                        "Failed to create SessionService",
                        ErrorCodes.ERRORCODE1_D150, "[ERR2=22027]", null, ExceptionLogLevels.Fatal);
                }

                log.Debug(@"Setting buypass merchant ID to " + MerchantID);

                SessionService.setMerchantId(MerchantID);
            }

            log.Debug(@"EnsureSessionService() end");
        }

        /// <summary>
        /// Three failure paths each log the FAIL performance code with the elapsed time before
        /// throwing: an exception from openInetSession (22024), a null result (22025), and a
        /// nonzero error code (22026).
        /// </summary>
        private void InitializeSessionCollection()
        {
            log.Debug(@"InitializeSessionCollection() start");

            // Should beat most every call in a PostBacks lifecycles
            EnsureSessionService();

            IRISessionCollection sessionCollection = null;

            Timer timer = new Timer();
            // Assigned in both the try and the catch paths, which lets the later null and
            // error-code checks log it.
            TimeSpan timeSpan;

            try
            {
                timer.Start();

                sessionCollection = SessionService.openInetSession();

                timeSpan = timer.End();

            }
            catch (Exception ex)
            {
                timeSpan = timer.End();

                log.Info(PerformanceCodes.GetPerformanceCodeWithElapsedTime(
                    PerformanceCodes.PERFORMANCECODE_PROCESSTIME_BUYPASSIPS_OPENINETSESSION_FAIL,
                    timeSpan.TotalMilliseconds));

                throw new BuypassException("galneLin.SecurityServer.Providers.Buypass.Service",
                    "An exception occurred while invoking SessionService.OpenInetSession(): " + ex.Message,
                    ErrorCodes.ERRORCODE1_D140, "[ERR2=22024]", null, ExceptionLogLevels.Fatal, ex);
            }

            if (sessionCollection == null)
            {
                log.Info(PerformanceCodes.GetPerformanceCodeWithElapsedTime(
                    PerformanceCodes.PERFORMANCECODE_PROCESSTIME_BUYPASSIPS_OPENINETSESSION_FAIL,
                    timeSpan.TotalMilliseconds));

                throw new BuypassException("galneLin.SecurityServer.Providers.Buypass.Service",
                    "Failed to get Buypass client (failed to get a SessionCollection)",
                    ErrorCodes.ERRORCODE1_D150, "[ERR2=22025]", null, ExceptionLogLevels.Fatal);
            }

            if (sessionCollection.getErrorCode() != 0)
            {
                log.Info(PerformanceCodes.GetPerformanceCodeWithElapsedTime(
                    PerformanceCodes.PERFORMANCECODE_PROCESSTIME_BUYPASSIPS_OPENINETSESSION_FAIL,
                    timeSpan.TotalMilliseconds));

                throw new BuypassException("galneLin.SecurityServer.Providers.Buypass.Service",
                    @"Failed to get Buypass client (failed to initialize SessionCollection): " +
                    sessionCollection.getErrorMessage() + @" (" + sessionCollection.getErrorCode() + @").",
                    ErrorCodes.ERRORCODE1_D140, "[ERR2=22026]", null, ExceptionLogLevels.Fatal);
            }

            log.Info(PerformanceCodes.GetPerformanceCodeWithElapsedTime(
                PerformanceCodes.PERFORMANCECODE_PROCESSTIME_BUYPASSIPS_OPENINETSESSION_SUCCESS,
                timeSpan.TotalMilliseconds));

            log.Debug(@"InitializeSessionCollection() end");

            // Assigned only after every check passes, so a failed attempt leaves SessionCollection
            // null and the next EnsureSessionCollection tries again.
            SessionCollection = sessionCollection;
        }

        /// <summary>
        /// Fetches the setup for the session's version from the session service and caches it. A
        /// false status raises 22007. The finally block logs SUCCESS only when the success flag was
        /// reached and FAIL otherwise, on every path.
        /// </summary>
        private void InitializeClientSetup()
        {
            log.Debug(@"InitializeClientSetup() start");

            EnsureSessionService();

            var version = SessionCollection.getVersion();

            var success = false;
            Timer timer = new Timer();
            TimeSpan timeSpan = TimeSpan.Zero;

            try
            {
                timer.Start();

                var clientSetup = SessionService.getClientSetup(version);

                // Stops the timer before the status check, so a 22007 failure still logs the real
                // call time.
                timeSpan = timer.End();

                if (!clientSetup.getStatus())
                {
                    throw new BuypassException("galneLin.SecurityServer.Providers.Buypass.Service",
                        @"Failed to get Buypass client (failed to initialize ClientSetup): " + clientSetup.getErrorMessage() +
                        @" (" + clientSetup.getErrorCode() + @").",
                        ErrorCodes.ERRORCODE1_D140, "[ERR2=22007]", null, ExceptionLogLevels.Fatal);
                }

                // Set only after the status check, so any exception leaves it false and the
                // finally block logs the FAIL code.
                success = true;
                clientSetupCollection.Add(SessionCollection.getVersion(), clientSetup);

                log.Debug(@"InitializeClientSetup() end");
            }
            catch (BuypassException)
            {
                throw;
            }
            catch (System.Exception)
            {
                // Timer.End computes the span only while running. If getClientSetup itself threw,
                // this measures up to the failure; if a later step threw, it returns the span
                // already stored.
                timeSpan = timer.End();

                throw;
            }
            finally
            {
                if (success)
                {
                    log.Info(PerformanceCodes.GetPerformanceCodeWithElapsedTime(
                        PerformanceCodes.PERFORMANCECODE_PROCESSTIME_BUYPASSIPS_GETCLIENTSETUP_SUCCESS,
                        timeSpan.TotalMilliseconds));
                }
                else
                {
                    log.Info(PerformanceCodes.GetPerformanceCodeWithElapsedTime(
                        PerformanceCodes.PERFORMANCECODE_PROCESSTIME_BUYPASSIPS_GETCLIENTSETUP_FAIL,
                        timeSpan.TotalMilliseconds));
                }
            }
        }

        //Returns the html text to write to the response object.
        private string GetAppletTextHelper(IRISetupParam clientSetupParameter, ClientAppletRequest request)
        {
            log.Debug(@"GetAppletTextHelper() start");

            string appletAction = null;

            // Authenticate maps to "IPSIDENTITYCLIENT" and Sign to "IPSSIGNCLIENT"; any other
            // value leaves the action null.
            if (request.AppletType == AppletType.Authenticate)
            {
                appletAction = "IPSIDENTITYCLIENT";
            }
            else if (request.AppletType == AppletType.Sign)
            {
                appletAction = "IPSSIGNCLIENT";
            }

            // Checked before GetClientSetup, so an unsupported type fails without touching the
            // setup cache.
            if (appletAction == null)
            {
                throw new ArgumentException(@"Unsupported AppletType in ClientAppletRequest.AppletType: " + request.AppletType);
            }

            // The cached setup for the session's version renders the HTML from the chosen action
            // and the built parameters.
            var returnValue = GetClientSetup().getSetup(appletAction, clientSetupParameter);

            log.Debug(@"GetAppletTextHelper() end");

            return returnValue;
        }

        #endregion
    }
}
