<%@ Page Language="C#" Inherits="LogIn" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Logg inn</title></head>
<body>
<form id="form1" runat="server">
  <asp:HyperLink ID="lnkMainPage" runat="server" NavigateUrl="~/Default.aspx" Text="<%$ Resources:Resource, link_main %>" />
  <asp:Login ID="Login1" runat="server" TitleText="Logg inn" UserNameLabelText="Brukernavn:" PasswordLabelText="Passord:" LoginButtonText="Logg inn" DisplayRememberMe="false" OnAuthenticate="Login1_Authenticate" OnLoggedIn="Login1_LoggedIn" />
</form>
</body>
</html>
