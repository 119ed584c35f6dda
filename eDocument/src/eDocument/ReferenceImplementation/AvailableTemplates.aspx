<%@ Page Language="C#" Inherits="eDocument.ReferenceImplementation.Categories" %>
<!DOCTYPE html>
<html>
<head><title>Kategorier</title></head>
<body>
<h1><asp:Literal ID="Literal1" runat="server" Text="<%$ Resources:Resource, link_categories %>" /></h1>
<form id="form1" runat="server">
  <asp:HyperLink ID="lnkMainPage" runat="server" NavigateUrl="~/Default.aspx" Text="<%$ Resources:Resource, link_main %>" />
  <asp:GridView ID="gridCategories" runat="server" AutoGenerateColumns="false">
    <Columns>
      <asp:BoundField DataField="Name" HeaderText="<%$ Resources:Resource, column_name %>" />
      <asp:HyperLinkField Text="<%$ Resources:Resource, text_inCategory %>" DataNavigateUrlFields="Id" DataNavigateUrlFormatString="~/Templates.aspx?CategoryID={0}" />
      <asp:HyperLinkField Text="<%$ Resources:Resource, text_notInCategory %>" DataNavigateUrlFields="Id" DataNavigateUrlFormatString="~/Templates.aspx?CategoryID={0}&amp;Exclude=1" />
    </Columns>
  </asp:GridView>
</form>
</body>
</html>
