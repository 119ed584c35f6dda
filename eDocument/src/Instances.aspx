<%@ Page Language="C#" Inherits="Instances" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Mine skjema</title></head>
<body>
<form id="form1" runat="server">
  <asp:HyperLink ID="lnkMainPage" runat="server" NavigateUrl="~/Default.aspx" Text="<%$ Resources:Resource, link_main %>" />
  <h2><asp:Literal ID="Literal1" runat="server" Text="<%$ Resources:Resource, text_saved %>" /></h2>
  <asp:GridView ID="gwSaved" runat="server" AutoGenerateColumns="false" EmptyDataText="Ingen." OnRowCommand="gwSaved_RowCommand">
    <Columns>
      <asp:HyperLinkField DataTextField="TemplateName" DataNavigateUrlFields="Id" DataNavigateUrlFormatString="~/Viewer.aspx?eDocumentInstanceID={0}" HeaderText="<%$ Resources:Resource, column_name %>" />
      <asp:BoundField DataField="CreatedOn" HeaderText="<%$ Resources:Resource, column_createdon %>" />
      <asp:BoundField DataField="SavedOn" HeaderText="<%$ Resources:Resource, column_savedOn %>" />
      <asp:TemplateField><ItemTemplate><asp:LinkButton runat="server" CommandName="Del" CommandArgument='<%# Eval("Id") %>' Text="<%$ Resources:Resource, column_delete %>" /></ItemTemplate></asp:TemplateField>
    </Columns>
  </asp:GridView>
  <h2><asp:Literal ID="Literal2" runat="server" Text="<%$ Resources:Resource, text_submitted %>" /></h2>
  <asp:GridView ID="gwSubmitted" runat="server" AutoGenerateColumns="false" EmptyDataText="Ingen." OnRowCommand="gwSubmitted_RowCommand">
    <Columns>
      <asp:BoundField DataField="ReferenceNumber" HeaderText="<%$ Resources:Resource, column_referenceID %>" />
      <asp:BoundField DataField="TemplateName" HeaderText="<%$ Resources:Resource, column_name %>" />
      <asp:BoundField DataField="SubmittedOn" HeaderText="<%$ Resources:Resource, column_submittedOn %>" />
      <asp:HyperLinkField Text="PDF" DataNavigateUrlFields="Id" DataNavigateUrlFormatString="~/eDocument/ReferenceImplementation/ResponseItems/Pdf.ashx?eDocumentInstanceID={0}" />
      <asp:HyperLinkField Text="XML" DataNavigateUrlFields="Id" DataNavigateUrlFormatString="~/eDocument/ReferenceImplementation/ResponseItems/Xml.ashx?eDocumentInstanceID={0}" />
      <asp:TemplateField><ItemTemplate><asp:LinkButton runat="server" CommandName="Del" CommandArgument='<%# Eval("Id") %>' Text="<%$ Resources:Resource, column_delete %>" /></ItemTemplate></asp:TemplateField>
    </Columns>
  </asp:GridView>
</form>
</body>
</html>
