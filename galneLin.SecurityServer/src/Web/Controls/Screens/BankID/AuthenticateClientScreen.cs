/*
 * Drives a BankID authentication across several requests as a small state machine kept in session
 * state: the step name, the sid and two flags sit under fixed session keys, so they outlive each
 * postback. Each CreateChildControls call first corrects the stored step from the query string and
 * the BankID server's state, then loads the detector applet, loads the client applet, or collects
 * the result once the server is done. GetResult turns the provider's AuthenticateClientResult into
 * AuthenticatedEventArgs, clears session data for the sid and raises OnAuthenticated. Any failure
 * clears the sid's session data, resets the stored state and registers the exception on the owning
 * control.
 */
namespace galneLin.SecurityServer.Web.Controls.Screens.BankID
{
	#region Using Directives
	using System;
	#endregion
	internal sealed class AuthenticateClientScreen : Screen
	{
        /// <summary>
        /// The step lives in session, not in the control, so it carries over between requests. A
        /// missing value reads as loadDetectorApplet and is written back, so once Reset stores null
        /// the next read restarts the flow at detection.
        /// </summary>
        protected override string BankIDStep
        {
            get {
                object obj = this.Page.Session["____bankidauthenticatestep"];
                if (obj == null)
                {
                    this.BankIDStep = "loadDetectorApplet";
                    return  "loadDetectorApplet";
                }
               return obj.ToString();
            }
            set
            {
                this.Page.Session["____bankidauthenticatestep"] = value;
            }
        }

        protected override string GetOperation()
        {
            return "auth";
        }
        
        /// <summary>
        /// Returns null when no sid is stored; GetResult treats null and empty alike.
        /// </summary>
        protected override string Sid
        {
            get {
                    object obj =  this.Page.Session["____bankidauthenticatesid"];
                    if(obj != null)
                    {
                        return obj.ToString();
                    }
                    return null;
                }
            set
            {
                this.Page.Session["____bankidauthenticatesid"] = value;
            }
        }       

        /// <summary>
        /// An unset session value counts as false; both the detector step and Reset write false
        /// here.
        /// </summary>
        public override bool IsPostback
        {
            get
            {
                object obj = this.Page.Session["____bankiauthenticateddetectorappletispostback"];
                if (obj == null)
                {
                    return false;
                }
                return Convert.ToBoolean(obj);
            }
            set
            {
                this.Page.Session["____bankiauthenticateddetectorappletispostback"] = value;
            }
        }

        public override bool IsCompleted
        {
            get
            {
                object obj = this.Page.Session["____bankidauthenticatedetectorappletiscompleted"];
                if (obj == null)
                {
                    return false;
                }
                return Convert.ToBoolean(obj);
            }
            set
            {
                this.Page.Session["____bankidauthenticatedetectorappletiscompleted"] = value;
            }
        }

        private readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(AuthenticateClientScreen).FullName);
        
        public AuthenticateClientScreen(Control control) : base(control) { }
		
		protected override void CreateChildControls()
        {
            this.log.DebugFormat("CreateChildControls({0}) start", BankIDStep);
            try
            {
                // When the owning control reports an exception, no child controls are built.
                if (control.IsExceptionoccurred)
                    return;

                // Starts from an empty collection, so each pass builds only the controls for the
                // current step.
                this.Controls.Clear();
                
                // a step was completed before the page was post back, and the query string contains some values
                if (this.BankIDStep == "loadDetectorApplet" && this.QueryStringContainsJavaVersionAndOs())
                {
                    this.BankIDStep = "loadClientApplet";
                }

                else if (this.BankIDStep == "loadClientApplet" && !this.QueryStringContainsJavaVersionAndOs())
                {
                    // The client step needs the query values; without them the flow falls back to
                    // detection.
                    this.BankIDStep = "loadDetectorApplet";
                }

                else if (this.BankIDStep == "getResult" && !this.IsBankIDServerCompleted() && !this.QueryStringContainsJavaVersionAndOs())
                {
                    // A result is awaited, but the server is not done and no query values came
                    // back, so the flow starts over. With the query values present, the step stays
                    // getResult and the client applet is loaded again below.
                    this.BankIDStep = "loadDetectorApplet";
                }    


                if(this.BankIDStep == "loadDetectorApplet")
                {
                    // Detection always starts with both flags cleared.
                    this.IsCompleted = false;
                    this.IsPostback = false;
                    this.LoadDetectorApplet();
                }
                

                else if (this.BankIDStep == "loadClientApplet")
                {
                    this.LoadClientApplet();
                }

                else if (this.BankIDStep == "getResult" && !this.IsBankIDServerCompleted())
                {
                    // The server has not finished, so the client applet is shown again instead of
                    // reading a result.
                    this.LoadClientApplet();
                }

                else if (this.BankIDStep == "getResult")
                {
                    this.GetResult();
                }
                
                else
                { 
                    // Reached for any stored step other than the three known names; the catch
                    // below then resets the state.
                    throw new Exception("Unknown BankID step: " + this.BankIDStep);
                }

            }
            catch(Exception ex)
            {
                // Runs with the sid still stored, unless the failure came after GetResult's Reset,
                // in which case Sid is already null here.
                galneLin.SecurityServer.Providers.BankID.Server.SessionData.ClearAll(this.Sid);
                // After this, the next request begins at loadDetectorApplet.
                this.Reset();
                control.RegisterException(ex);
            }
            log.Debug("CreateChildControls() end");
        }

        /// <summary>
        /// Takes everything before the last space: "Ola Nordmann" gives "Ola" and "Anne Marie Berg"
        /// gives "Anne Marie". commonName must not be null, since Contains is called on it.
        /// </summary>
        private string getFirstname(string commonName)
        {
            if (commonName.Contains(" "))
                return commonName.Substring(0, commonName.LastIndexOf(" "));
            return commonName;
        }

        /// <summary>
        /// Splits after the last space: "Ola Nordmann" gives "Nordmann". A name without a space is
        /// returned whole, so first and last name are then the same.
        /// </summary>
        private string getLastname(string commonName)
        {
            if (commonName.Contains(" "))
                return commonName.Substring(commonName.LastIndexOf(" ") + 1);
            return commonName;
        }

        private void GetResult()
        {
            if (this.Sid == null || (this.Sid != null && this.Sid.Length == 0))
            {
                throw new Exception("Unable to retrieve result. Sid not found in session.");
            }

            // Kept in a local because Reset below clears the stored Sid.
            String sid = this.Sid;

            // The stored step, sid and flags are cleared before the result is read.
            this.Reset();

            Providers.BankID.AuthenticateClientResult result  = Providers.BankID.Server.SessionData.GetInstance(sid, true).AuthenticateClientResult;
            
            if(result == null)
            {
                throw new Exception("No AuthenticateClientResult found for expected sid: " + sid);
            }
            
            // Removes a session entry keyed by the sid value itself, separate from the entry
            // holding the sid.
            System.Web.HttpContext.Current.Session.Remove(sid);
           
            Common.AuthenticatedEventArgs e = new galneLin.SecurityServer.Web.Common.AuthenticatedEventArgs();
            e.AuthenticateResult = new galneLin.SecurityServer.Web.Services.Model.AuthenticateResult();
            e.AuthenticateResult.DetailedResultCode = result.Result;
            e.AuthenticateResult.Message = String.Empty;
            e.AuthenticateResult.RequestID = System.Guid.NewGuid();
            // new Guid throws FormatException when sid is not in GUID form, and that exception
            // reaches the catch in CreateChildControls.
            e.AuthenticateResult.ResultID = new Guid(sid);
            e.AuthenticateResult.ResultReturnedOn = System.DateTime.Now;
            e.PkiProvider = galneLin.SecurityServer.Web.Common.PkiProvider.BankID;
            
            e.AuthenticateResult.IsSuccess = result.IsSuccess;
            
            e.AuthenticateResult.BankIDAuthenticateClientResult = new galneLin.SecurityServer.Web.Services.Model.BankID.AuthenticateClientResult();
            e.AuthenticateResult.BankIDAuthenticateClientResult.Result = result.Result;
            
            // Only a successful result fills the user and certificate fields; on failure
            // AuthenticatedUser stays unset.
            if(result.IsSuccess)
            {
                e.AuthenticateResult.AuthenticatedUser = new galneLin.SecurityServer.Web.Services.Model.AuthenticatedUser();
                // First and last name both come from splitting CommonName at its last space.
                e.AuthenticateResult.AuthenticatedUser.Firstname = this.getFirstname(result.CommonName);
                e.AuthenticateResult.AuthenticatedUser.Lastname = this.getLastname(result.CommonName);
                e.AuthenticateResult.AuthenticatedUser.SecurityLevel = Common.SecurityLevels.PersonHoy;
                e.AuthenticateResult.AuthenticatedUser.SocialSecurityNumber = result.SocialSecurityNumber;
                // The username is the social security number.
                e.AuthenticateResult.AuthenticatedUser.Username = result.SocialSecurityNumber;
                e.AuthenticateResult.IsTimeout = false;
                e.AuthenticateResult.IsUserAborted = false;
                e.AuthenticateResult.ResultCode = "0";

                e.AuthenticateResult.BankIDAuthenticateClientResult.AccountNumber = result.AccountNumber;
                e.AuthenticateResult.BankIDAuthenticateClientResult.BankName = result.BankName;
                e.AuthenticateResult.BankIDAuthenticateClientResult.CommonName = result.CommonName;
                e.AuthenticateResult.BankIDAuthenticateClientResult.DateOfBirth = result.DateOfBirth;
                e.AuthenticateResult.BankIDAuthenticateClientResult.EmailAddress = result.EmailAddress;
                e.AuthenticateResult.BankIDAuthenticateClientResult.IssuerName = result.IssuerName;
                e.AuthenticateResult.BankIDAuthenticateClientResult.KeyAlgorithm = result.KeyAlgorithm;
                e.AuthenticateResult.BankIDAuthenticateClientResult.KeySize = result.KeySize;
                e.AuthenticateResult.BankIDAuthenticateClientResult.KeyUsage = result.KeyUsage;
                e.AuthenticateResult.BankIDAuthenticateClientResult.OrganisationNumber = result.OrganisationNumber;
                e.AuthenticateResult.BankIDAuthenticateClientResult.Originator = result.Originator;
                e.AuthenticateResult.BankIDAuthenticateClientResult.PolicyOid = result.PolicyOid;
                e.AuthenticateResult.BankIDAuthenticateClientResult.SerialNumber = result.SerialNumber;
                e.AuthenticateResult.BankIDAuthenticateClientResult.SigningCertificate = result.SigningCertificate;
                e.AuthenticateResult.BankIDAuthenticateClientResult.SigningTime = result.SigningTime;
                e.AuthenticateResult.BankIDAuthenticateClientResult.SocialSecurityNumber = result.SocialSecurityNumber;
                e.AuthenticateResult.BankIDAuthenticateClientResult.SubjectName = result.SubjectName;
                e.AuthenticateResult.BankIDAuthenticateClientResult.UniqueId = result.UniqueId;
                e.AuthenticateResult.BankIDAuthenticateClientResult.ValidFromDate = result.ValidFromDate;
                e.AuthenticateResult.BankIDAuthenticateClientResult.ValidToDate = result.ValidToDate;
                e.AuthenticateResult.BankIDAuthenticateClientResult.VersionNumber = result.VersionNumber;
            }
            else
            {
                // check userAbort
                if (result.Result == Providers.BankID.Common.ErrorCodes.USER_ABORTED)
                {
                    e.AuthenticateResult.IsUserAborted = true;
                }
                e.AuthenticateResult.IsTimeout = false;
                // ResultCode is "0" on success and "-1" on any failure; the provider's own code
                // stays in DetailedResultCode.
                e.AuthenticateResult.ResultCode = "-1";
            }

            // Reset has already set the stored sid to null, so this call gets the sid read above.
            galneLin.SecurityServer.Providers.BankID.Server.SessionData.ClearAll(sid);

            // Raised only after the session data for this sid has been cleared.
            this.OnAuthenticated(e);
        }

        /// <summary>
        /// Setting BankIDStep to null makes its getter return loadDetectorApplet next time. These
        /// four values are all the per-session state this screen keeps.
        /// </summary>
        private void Reset()
        {
            this.IsCompleted = false;
            this.IsPostback = false;
            this.Sid = null;
            this.BankIDStep = null;
        }

 	}
}
