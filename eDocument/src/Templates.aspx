<%@ Page Language="C#" Inherits="Templates" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Skjemaer</title></head>
<body>
<form id="form1" runat="server">
  <asp:HyperLink ID="lnkMainPage" runat="server" NavigateUrl="~/Default.aspx" Text="<%$ Resources:Resource, link_main %>" />
  <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false">
    <Columns>
      <asp:HyperLinkField DataTextField="Name" DataNavigateUrlFields="Name" DataNavigateUrlFormatString="~/Viewer.aspx?Template={0}" HeaderText="<%$ Resources:Resource, column_name %>" />
      <asp:BoundField DataField="Title" HeaderText="<%$ Resources:Resource, column_description %>" />
      <asp:BoundField DataField="Language" HeaderText="<%$ Resources:Resource, column_language %>" />
      <asp:BoundField DataField="SecurityLevel" HeaderText="<%$ Resources:Resource, column_securitylevel %>" />
    </Columns>
  </asp:GridView>
  <p><%= GetGlobalResourceObject("Resource", "text_templates") %> <asp:Label ID="_lblTemplateCount" runat="server" /></p>
</form>
</body>
</html>
