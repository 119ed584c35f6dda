/*
 * Renders a test signing screen with four buttons. Two of them report a fixed result to the owner
 * through the inherited OnSigned. One registers an exception with the owning control, and one
 * throws from its click handler. The Dummy provider path of the sign control builds this screen,
 * so a page can exercise its success, user-abort and error handling without a real PKI service.
 */
using System;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using galneLin.SecurityServer.Web.Common;
using log4net;


namespace galneLin.SecurityServer.Web.Controls.Screens.Dummy
{
    internal class SignClientScreen : Screen
    {
        public SignClientScreen(Control control)
            : base(control)
        {
        }

        protected override void CreateChildControls()
        {
            // Sets the background of the owning control, not of the screen itself.
            control.BackColor = Color.Pink;

            // The try only covers building and adding the buttons. The click lambdas run later,
            // during postback event handling, outside this catch.
            try
            {
                var br = new LiteralControl("<br/>");

                var abort = new Button
                {
                    Text = "Avbryt"
                };
                abort.Click += (sender, args) => Abort();

                var signButton = new Button
                {
                    Text = "Signer"
                };
                signButton.Click += (sender, args) => Sign();

                var error = new Button
                {
                    Text = "Feil"
                };
                // Reports an error through the owning control without throwing, so the page keeps
                // running.
                error.Click += (sender, args) => control.RegisterException(new Exception("Ooops"));

                var exception = new Button
                {
                    Text = "Exception"
                };
                // Throws on click, and nothing in this class catches it, so it propagates through
                // the page's event handling.
                exception.Click += (sender, args) => { throw new Exception("Ooops"); };

                Controls.Add(br);
                Controls.Add(br);
                Controls.Add(signButton);
                Controls.Add(abort);
                Controls.Add(error);
                Controls.Add(exception);
            }
            catch (Exception ex)
            {
                control.RegisterException(ex);
            }
        }


        /// <summary>
        /// Builds a result with IsSuccess false and IsUserAborted true, which the Signed handler
        /// receives as a user cancellation rather than a failure.
        /// </summary>
        private void Abort()
        {
            OnSigned(new SignedEventArgs
                     {
                         PkiProvider = Common.PkiProvider.Dummy,
                         SignResult = new Services.Model.SignResult
                                      {
                                          IsSuccess = false,
                                          IsUserAborted = true,
                                      }
                     });
        }


        /// <summary>
        /// Builds a success result stamped with the local time, with a fixed SDO XML and a fixed
        /// user at PersonStandard security level.
        /// </summary>
        private void Sign()
        {
            OnSigned(new SignedEventArgs
                     {
                         PkiProvider = Common.PkiProvider.Dummy,
                         SignResult = new Services.Model.SignResult
                                      {
                                          IsSuccess = true,
                                          ResultReturnedOn = DateTime.Now,
                                          SdoXml = "<xml/>",
                                          AuthenticatedUser = new Services.Model.AuthenticatedUser
                                                              {
                                                                  Firstname = "Foo",
                                                                  Lastname = "Bar",
                                                                  Username = "foobar",
                                                                  SecurityLevel = Common.SecurityLevels.PersonStandard,
                                                                  SocialSecurityNumber = "12345612345",
                                                              },
                                      }
                     });
        }
    }
}
