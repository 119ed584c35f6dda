/*
 * Renders a test authentication screen with a first name box and four buttons. One button reports
 * a success with a fixed user and the typed first name, one reports a user abort, one registers an
 * exception on the control and one throws from its click handler. The screen also colours the
 * owning control pink.
 */
using System;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using galneLin.SecurityServer.Web.Common;
using galneLin.SecurityServer.Web.Services.Model;

namespace galneLin.SecurityServer.Web.Controls.Screens.Dummy
{
    internal class AuthenticateClientScreen : Screen
    {
        private TextBox _firstname;

        public AuthenticateClientScreen(Control control) : base(control) {}
		
		protected override void CreateChildControls()
		{
		    if (control.IsExceptionoccurred)
		        return;

		    // Set before the try, so the colour applies even if building the controls fails.
		    control.BackColor = Color.Pink;

            try
            {
                LiteralControl row = new LiteralControl("<br/>");

                Button ok = new Button() { Text = "Autentiser" };
                // Handlers are attached on every build; the buttons must be recreated on each
                // request for their click events to fire on postback.
                ok.Click += (sender, args) => Authenticate();

                Button avbryt = new Button() { Text = "Avbryt" };
                avbryt.Click += (sender, args) => Abort();

                Button feil = new Button() { Text = "Feil" };
                feil.Click += (sender, args) => control.RegisterException(new Exception("Ooops"));

                Button ex = new Button() { Text = "Exception" };
                // Thrown while the click is handled, after CreateChildControls has returned, so
                // the catch below does not see it.
                ex.Click += (sender, args) => { throw new Exception("Ooops"); };

                // The fixed ID lets the posted text be loaded back into the recreated box.
                _firstname = new TextBox() {ID = "_firstname"};
                
                this.Controls.Add(new LiteralControl("Fornavn:&nbsp;"));
                this.Controls.Add(_firstname);
                
                this.Controls.Add(row);
                this.Controls.Add(row);
                this.Controls.Add(ok);
                this.Controls.Add(avbryt);
                this.Controls.Add(feil);
                this.Controls.Add(ex);
            }
            catch (Exception ex)
            {
                control.RegisterException(ex);
            }
        }

        private void Authenticate()
        {
            // Only the first name comes from input, trimmed; last name, username, security level
            // and social security number are fixed values.
            OnAuthenticated(
                new AuthenticatedEventArgs()
                    {
                        PkiProvider = PkiProvider.Dummy,
                        AuthenticateResult =
                            new AuthenticateResult()
                                {
                                    IsSuccess = true,
                                    ResultReturnedOn = DateTime.Now,
                                    AuthenticatedUser = new AuthenticatedUser()
                                        {
                                            Firstname = _firstname.Text.Trim(),
                                            Lastname = "Bar",
                                            Username = "foobar",
                                            SecurityLevel = SecurityLevels.PersonStandard,
                                            SocialSecurityNumber = "12345612345"
                                        }
                                }
                    });
        }

        private void Abort()
        {
            // Sets only IsSuccess and IsUserAborted; the user and the other result fields stay
            // unset.
            OnAuthenticated(
                new AuthenticatedEventArgs()
                    {
                        PkiProvider = PkiProvider.Dummy,
                        AuthenticateResult =
                            new AuthenticateResult()
                                {
                                    IsSuccess = false,
                                    IsUserAborted = true
                                }
                    });
        }

    }
}
