/*
 * Runs the BankID signing flow with the same session-backed step machine as authentication, under
 * its own session keys. On the client-applet step it raises Signing, loads the client applet and
 * stores the data to sign in BankID server session data for the current sid. GetUnsignedDataSource
 * builds that data from a string, a file or a byte array, plus optional XSL. Once the server has
 * finished, GetResult turns the VerifySignatureResult into SignedEventArgs and raises OnSigned.
 * Failures clear the sid's session data, reset the stored state and register the exception on the
 * control.
 */
using System;
using System.Web.UI;
using System.IO;
using galneLin.SecurityServer.Providers.BankID;
using galneLin.SecurityServer.Providers.BankID.Server;
using galneLin.SecurityServer.Web.Common;

namespace galneLin.SecurityServer.Web.Controls.Screens.BankID
{
    internal sealed class SignClientScreen : Screen
    {
        public event EventHandler<SigningEventArgs> Signing;

        /// <summary>
        /// Raises Signing only when a handler is attached.
        /// </summary>
        private void OnSigning(SigningEventArgs e)
        {
            if (this.Signing != null)
            {
                this.Signing(this, e);
            }
        }
        
        /// <summary>
        /// Casts the base control, so this screen must be built with a SignControl, or the cast
        /// throws InvalidCastException.
        /// </summary>
        private SignControl SignControl { get { return (SignControl)control;} }
        
        /// <summary>
        /// A missing step reads as loadDetectorApplet and is written back, so a step set to null by
        /// Reset restarts the flow.
        /// </summary>
        protected override string BankIDStep
        {
            get
            {
                object obj = this.Page.Session["____bankidsignstep"];
                if (obj == null)
                {
                    this.BankIDStep = "loadDetectorApplet";
                    return "loadDetectorApplet";
                }
                return obj.ToString();
            }
            set
            {
                this.Page.Session["____bankidsignstep"] = value;
            }
        }

        /// <summary>
        /// An unset value counts as false.
        /// </summary>
        public override bool IsPostback
        {
            get
            {
                object obj = this.Page.Session["____bankidsigndetectorappletispostback"];
                if (obj == null)
                {
                    return false;
                }
                return Convert.ToBoolean(obj);
            }
            set
            {
                this.Page.Session["____bankidsigndetectorappletispostback"] = value;
            }
        }

        public override bool IsCompleted
        {
            get
            {
                object obj = this.Page.Session["____bankidsigndetectorappletiscompleted"];
                if (obj == null)
                {
                    return false;
                }
                return Convert.ToBoolean(obj);
            }
            set
            {
                this.Page.Session["____bankidsigndetectorappletiscompleted"] = value;
            }
        }

        /// <summary>
        /// Returns null when no sid is stored.
        /// </summary>
        protected override string Sid
        {
            get
            {
                object obj = this.Page.Session["____bankidsignsid"];
                if (obj != null)
                {
                    return obj.ToString();
                }
                return null;
            }
            set
            {
                this.Page.Session["____bankidsignsid"] = value;
            }
        }

        private readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SignClientScreen).FullName);

        public SignClientScreen(Control control): base(control) {}
     
        protected override void CreateChildControls()
        {
            this.log.DebugFormat("CreateChildControls({0}) start", BankIDStep);
            try
            {
                // When the control reports an exception, no child controls are built.
                if (control.IsExceptionoccurred)
                    return;

                this.Controls.Clear();

                // a step was completed before the page was post back, and the query string contains some values
                if (this.BankIDStep == "loadDetectorApplet" && this.QueryStringContainsJavaVersionAndOs())
                {
                    this.BankIDStep = "loadClientApplet";
                }

                else if (this.BankIDStep == "loadClientApplet" && !this.QueryStringContainsJavaVersionAndOs())
                {
                    // The client step needs the query values; without them the flow returns to
                    // detection.
                    this.BankIDStep = "loadDetectorApplet";
                }

                else if (this.BankIDStep == "getResult" && !this.IsBankIDServerCompleted() && !this.QueryStringContainsJavaVersionAndOs())
                {
                    // If the query values are present instead, the step stays getResult and the
                    // client applet is loaded again below.
                    this.BankIDStep = "loadDetectorApplet";
                }    


                if(this.BankIDStep == "loadDetectorApplet")
                {
                    this.IsCompleted = false;
                    this.IsPostback = false;
                    this.LoadDetectorApplet();
                }


                else if (this.BankIDStep == "loadClientApplet")
                {
                    // Signing is raised before the applet loads and before the data is read below,
                    // so handlers run first.
                    SigningEventArgs e = new SigningEventArgs(this.SignControl.UnsignedData);
                    e.PkiProvider = PkiProvider.BankID;

                    this.OnSigning(e);
                    
                    // The data below is stored under Sid as it stands once this call returns.
                    this.LoadClientApplet();

                    // Store file/data in session. 
                    Providers.BankID.Server.SessionData.GetInstance(this.Sid, false).UnsignedDataSource = this.GetUnsignedDataSource();
                }

                else if (this.BankIDStep == "getResult" && !this.IsBankIDServerCompleted())
                {
                    // Reloads the client applet without raising Signing again or storing the data
                    // anew.
                    this.LoadClientApplet();
                }

                else if (this.BankIDStep == "getResult")
                {
                    this.GetResult();
                }

                else
                {
                    // Reached for any unknown step name; the catch then clears and resets.
                    throw new Exception("Unknown BankID step: " + this.BankIDStep);
                }
            }
            catch(Exception ex)
            {
                // If the failure came after GetResult's Reset, Sid is already null here.
                galneLin.SecurityServer.Providers.BankID.Server.SessionData.ClearAll(this.Sid);
                this.Reset();
                control.RegisterException(ex);
            }
            log.Debug("CreateChildControls() end");
        }

        private void GetResult()
        {
            if (this.Sid == null || (this.Sid != null && this.Sid.Length == 0))
            {
                throw new Exception("Unable to retrieve result. Sid not found in session.");
            }

            // Kept in a local because Reset clears the stored Sid.
            String sid = this.Sid;

            this.Reset();

            VerifySignatureResult result = Providers.BankID.Server.SessionData.GetInstance(sid, true).VerifySignatureResult;
            
            if(result == null)
            {
                throw new Exception("No VerifySignatureResult found for expected sid: " + sid);
            }

            // Removes a session entry keyed by the sid value itself.
            System.Web.HttpContext.Current.Session.Remove(sid);

            SignedEventArgs signResult = new SignedEventArgs();
            signResult.SignResult.DetailedResultCode = result.Result;
            signResult.SignResult.Message = String.Empty;
            signResult.SignResult.RequestID = System.Guid.NewGuid();
            // Throws FormatException when sid is not in GUID form; the catch in
            // CreateChildControls handles it.
            signResult.SignResult.ResultID = new Guid(sid);
            signResult.SignResult.ResultReturnedOn = System.DateTime.Now;
            signResult.PkiProvider = PkiProvider.BankID;
            signResult.SignResult.IsSuccess = result.IsSuccess;
            
            if(result.IsSuccess)
            {
                signResult.SignResult.AuthenticatedUser = new galneLin.SecurityServer.Web.Services.Model.AuthenticatedUser();
                // Unlike authentication, both names get the full CommonName with no split.
                signResult.SignResult.AuthenticatedUser.Firstname = result.CommonName;
                signResult.SignResult.AuthenticatedUser.Lastname = result.CommonName;
                signResult.SignResult.AuthenticatedUser.SecurityLevel = Common.SecurityLevels.PersonHoy;
                signResult.SignResult.AuthenticatedUser.SocialSecurityNumber = result.SocialSecurityNumber;
                signResult.SignResult.AuthenticatedUser.Username = result.SocialSecurityNumber;
                signResult.SignResult.IsTimeout = false;
                signResult.SignResult.IsUserAborted = false;
                signResult.SignResult.ResultCode = "0";
                
                // The signed document XML is passed on only for a successful signature.
                signResult.SignResult.SdoXml = result.SdoXml;
            }
            else
            {
                // check userAbort
                if (result.Result == Providers.BankID.Common.ErrorCodes.USER_ABORTED)
                {
                    signResult.SignResult.IsUserAborted = true;
                }

                signResult.SignResult.IsTimeout = false;
                // "-1" marks any failure; the provider's code stays in DetailedResultCode.
                signResult.SignResult.ResultCode = "-1";
            }

            // Reset has already set the stored sid to null, so this call gets the sid read above.
            Providers.BankID.Server.SessionData.ClearAll(sid);

            // Raised after the session data for the sid has been cleared.
            this.OnSigned(signResult);
         }

        /// <summary>
        /// A null step makes the next read return loadDetectorApplet.
        /// </summary>
        private void Reset()
        {
            this.IsCompleted = false;
            this.IsPostback = false;
            this.Sid = null;
            this.BankIDStep = null;
        }

        /// <summary>
        /// Uses the first non-empty source in this order: string data, then file path, then binary
        /// data. For example, with both a string and a file set, only the string is signed; with
        /// none set, it throws.
        /// </summary>
        private UnsignedDataSource GetUnsignedDataSource()
        {
            try
            {
                byte[] contract = null;
                if (!String.IsNullOrEmpty(this.SignControl.UnsignedData.UnsignedStringData))
                {
                    // Encoding.Default is the platform's default encoding, so the bytes for
                    // non-ASCII text depend on the server.
                    contract = System.Text.Encoding.Default.GetBytes(this.SignControl.UnsignedData.UnsignedStringData);
                }

                else if (!String.IsNullOrEmpty(this.SignControl.UnsignedData.UnsignedFilePath))
                {
                    // Reads the file into one array sized to the file's length.
                    FileStream fs = File.OpenRead(this.SignControl.UnsignedData.UnsignedFilePath);
                    contract = new Byte[fs.Length];
                    fs.Read(contract, 0, (int)fs.Length);
                    fs.Flush();
                    fs.Close();
                }

                else if (this.SignControl.UnsignedData.UnsignedBinaryData != null && this.SignControl.UnsignedData.UnsignedBinaryData.Length>0)
                {
                    contract = this.SignControl.UnsignedData.UnsignedBinaryData;
                }

                else
                {
                    throw new Exception("No data to sign.");
                }

                UnsignedDataSource unsignedDataSource = new UnsignedDataSource();
                unsignedDataSource.UnsignedData = new UnsignedData();
                // MIME type and description are copied as given, whichever source supplied the
                // bytes.
                unsignedDataSource.UnsignedData.MimeType = this.SignControl.UnsignedData.UnsignedDataMimeType;
                unsignedDataSource.UnsignedData.DataDescription = this.SignControl.UnsignedData.DataDescription;
                unsignedDataSource.UnsignedData.Contract = contract;

                if (!String.IsNullOrEmpty(this.SignControl.UnsignedData.XslFilePath))
                {
                    // The whole XSL file is read into a string.
                    StreamReader sr = File.OpenText(this.SignControl.UnsignedData.XslFilePath);
                    unsignedDataSource.UnsignedData.Xsl = sr.ReadToEnd();
                    sr.Close();
                }

                // Checked after the XSL is read, so an empty XSL file fails the same as a missing
                // path. The MIME type comparison is exact and case-sensitive.
                if (unsignedDataSource.UnsignedData.MimeType == "text/BIDXML" && String.IsNullOrEmpty(unsignedDataSource.UnsignedData.Xsl))
                    throw new Exception("You must specify XslFilePath when mimeType is text/BIDXML.");
                return unsignedDataSource;
            }
            catch (Exception ex)
            {
                // Registers the exception on the control, then rethrows, so CreateChildControls'
                // catch still clears the session and resets the step.
                this.SignControl.RegisterException(ex);
                throw;
            }
        }

        /// <summary>
        /// Names the operation as sign, where the authentication screen returns auth.
        /// </summary>
        protected override string GetOperation()
        {
            return "sign";
        }
   }
}
