<%@ Page Language="C#" Inherits="ConfirmSubmit" %>
<!DOCTYPE html>
<html>
<head><title>Kvittering</title></head>
<body>
<form id="form1" runat="server">
  <asp:Panel ID="panelDefaultReceipt" runat="server">
    <p><asp:Literal ID="Literal1" runat="server" Text="<%$ Resources:Resource, text_confirmSubmit_1 %>" /> <strong><%= Meta == null ? "" : Meta.ReferenceNumber %></strong></p>
    <p><asp:Literal ID="Literal2" runat="server" Text="<%$ Resources:Resource, text_confirmSubmit_2 %>" />
      <a href="eDocument/ReferenceImplementation/ResponseItems/Pdf.ashx?eDocumentInstanceID=<%= HttpUtility.UrlEncode(Request.QueryString["instanceId"]) %>">PDF</a></p>
  </asp:Panel>
  <asp:Panel ID="panelCustomReceipt" runat="server">
    <p><asp:Label ID="lblCustomReceipt" runat="server" /></p>
    <p><%= GetGlobalResourceObject("Resource", "column_referenceID") %>: <strong><%= Meta == null ? "" : Meta.ReferenceNumber %></strong></p>
  </asp:Panel>
  <asp:HyperLink ID="lnkMainPage" runat="server" NavigateUrl="~/Default.aspx" Text="<%$ Resources:Resource, link_main %>" />
</form>
</body>
</html>
