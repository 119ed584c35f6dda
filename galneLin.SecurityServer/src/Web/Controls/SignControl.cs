/*
 * Hosts a signing screen chosen by the PKI provider and relays its results to the page.
 * CreateChildControls picks the screen, adds it as a child and subscribes to its Signed event,
 * plus Signing for the BankID screen. Those handlers forward to the public Signed and Signing
 * events. Completion and initialization flags live in the session, so they survive postbacks for
 * the same user. The UnsignedData object is created once per control instance for the page to fill
 * before signing.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Web;
using System.Web.UI;
using galneLin.SecurityServer.Web.Common;
using log4net;


namespace galneLin.SecurityServer.Web.Controls
{
    /// <summary>
    /// Control for signing data with your e-ID.
    /// </summary>
    /// <remarks>
    /// Lifecycle of the SignControl control goes as follows:<br />
    /// <br />
    /// 1. The SignControl is initialized. After this property UnsignedData
    ///    should be set.<br />
    /// <br />
    /// 2. The sign event is raised. Data can now be attached. This is the last
    ///    opportunity to attach data to the SignControl.<br />
    /// <br />
    /// 3. The task is now done. The Signed event is raised with a SignResult.
    ///    The SignResult specifies if the request has been signed or if the
    ///    user aborted the operation.
    /// </remarks>
    [Designer("galneLin.SecurityServer.Web.Controls.Designers.SignControlDesigner, galneLin.SecurityServer.Web")]
    public sealed class SignControl : Control
    {
        #region Events

        /// <summary>
        /// Occurs after the control has done its operation and returned. Use this event to process
        /// the control result.
        /// </summary>
        [Category("galneLin SecurityServer")]
        [Description("The Signed event is raised when the sign operation is completed.")]
        public event EventHandler<SignedEventArgs> Signed;

        /// <summary>
        /// This event is only forwarded from the BankID screen, so with the Dummy provider it is
        /// never raised.
        /// </summary>
        [Category("galneLin SecurityServer")]
        [Description("The Signing is raised before a sign request is sent to the PKI Server. This is the " +
                     "last chance for the consuming application to attach any unsigned data or other " +
                     "properties to the SignControl.")]
        public event EventHandler<SigningEventArgs> Signing;

        private void OnSigned(SignedEventArgs e)
        {
            // A Signed handler is required: with none attached this throws rather than dropping
            // the result silently.
            if (Signed != null)
            {
                try
                {
                    Signed(this, e);
                }
                catch (ThreadAbortException ex)
                {
                    // Response.Redirect with its default of ending the response aborts the thread
                    // with ThreadAbortException. Wrapping it here gives the page author a message
                    // that points at Redirect(url, false).
                    throw new Exception(
                        "A ThreadAbortException occurred as a result to the SignControl.Signed event. If you perform a redirect in your eventhandler, verify that you do so without ending the response (e.g. Response.Redirect(\"Page.aspx\", false)).",
                        ex);
                }
                catch (Exception ex)
                {
                    // Logs the error first, and the bare throw keeps the original stack trace.
                    _log.Error("An error occurred in your handler for event SignControl.Signed: " + ex.Message, ex);
                    throw;
                }
            }
            else
            {
                throw new Exception(
                    "No eventhandler registered for SignControl.Signed event. Register an eventhandler for this event.");
            }
        }


        private void OnSigning(SigningEventArgs e)
        {
            // Unlike Signed, a missing Signing handler is not an error, and the event is simply
            // skipped.
            if (Signing != null)
            {
                Signing(this, e);
            }
        }


        #endregion

        #region Properties

        [Browsable(false)]
        public UnsignedData UnsignedData
        {
            // There is no setter, so pages fill in the single instance created in the constructor
            // instead of replacing it.
            get { return _unsignedData; }
        }


        [Browsable(false)]
        public override bool IsControlCompleted
        {
            get
            {
                // The flag is stored under a fixed session key, so every SignControl in the same
                // session shares it. A missing entry reads as false, and any stored value goes
                // through Convert.ToBoolean.
                var isSigned = HttpContext.Current.Session["____signcontroliscompleted"];
                if (isSigned == null)
                {
                    return false;
                }
                else
                {
                    return Convert.ToBoolean(isSigned);
                }
            }

            set { HttpContext.Current.Session["____signcontroliscompleted"] = value; }
        }


        [Browsable(false)]
        protected override bool IsInitialized
        {
            get
            {
                // Follows the same pattern as IsControlCompleted, but reads through Page.Session
                // and uses a separate key.
                var isInited = Page.Session["____signcontrolisninited"];
                if (isInited == null)
                {
                    return false;
                }
                else
                {
                    return Convert.ToBoolean(isInited);
                }
            }
            set { Page.Session["____signcontrolisninited"] = value; }
        }

        #endregion

        private static readonly ILog _log = LogManager.GetLogger(typeof (SignControl).FullName);
        private readonly UnsignedData _unsignedData;


        public SignControl()
        {
            _unsignedData = new UnsignedData();
        }
            

        protected override void CreateChildControls()
        {
            // The base class's child setup runs before the provider screen is chosen and added.
            base.CreateChildControls();

            if (PkiProvider == PkiProvider.BankID)
            {
                SetCurrentScreen(new Screens.BankID.SignClientScreen(this));
            }
            else if (PkiProvider == PkiProvider.Buypass)
            {
                // Buypass has no sign screen, so choosing it fails while the control tree is being
                // built.
                throw new InvalidOperationException("Buypass sign not yet supported.");
            }
            else if (PkiProvider == PkiProvider.Dummy)
            {
                SetCurrentScreen(new Screens.Dummy.SignClientScreen(this));
            }

            Controls.Add(CurrentScreen);

            // Signed is wired for any screen, while Signing is wired only when the screen is the
            // BankID one.
            if (CurrentScreen != null)
            {
                CurrentScreen.Signed += SignedHandler;
                if (CurrentScreen is Screens.BankID.SignClientScreen)
                {
                    ((Screens.BankID.SignClientScreen) CurrentScreen).Signing += SigningHandler;
                }
            }
        }


        private void SignedHandler(object sender, SignedEventArgs e)
        {
            // Reset runs before the page's Signed handler, so it has already happened even if that
            // handler throws or redirects.
            Reset();
            OnSigned(e);
        }


        private void SigningHandler(object sender, SigningEventArgs e)
        {
            OnSigning(e);
        }
    }
}
