<%@ Page Language="C#" Inherits="Error" %>
<!DOCTYPE html>
<html>
<head><title>Feil</title></head>
<body>
<form id="form1" runat="server">
  <h1>Feil</h1>
  <p><%= HttpUtility.HtmlEncode(Request.QueryString["msg"]) %></p>
  <p><%= HttpUtility.HtmlEncode(Request.QueryString["err"]) %></p>
  <a href="Default.aspx"><%= GetGlobalResourceObject("Resource", "link_main") %></a>
</form>
</body>
</html>
