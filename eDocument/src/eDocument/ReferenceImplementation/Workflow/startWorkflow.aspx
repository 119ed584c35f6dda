<%@ Page Language="C#" Inherits="eDocument.ReferenceImplementation.Workflow.Default" %>
<!DOCTYPE html>
<html>
<head><title>Arbeidsflyt</title></head>
<body>
<form id="form1" runat="server">
  <h1>Arbeidsflyt: innsendt</h1>
  <asp:GridView ID="grid" runat="server" AutoGenerateColumns="false" EmptyDataText="Ingen.">
    <Columns>
      <asp:BoundField DataField="ReferenceNumber" HeaderText="<%$ Resources:Resource, column_referenceID %>" />
      <asp:BoundField DataField="TemplateName" HeaderText="<%$ Resources:Resource, column_name %>" />
      <asp:BoundField DataField="Owner" HeaderText="Bruker" />
      <asp:BoundField DataField="SubmittedOn" HeaderText="<%$ Resources:Resource, column_submittedOn %>" />
    </Columns>
  </asp:GridView>
</form>
</body>
</html>
