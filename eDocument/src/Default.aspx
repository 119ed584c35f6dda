<%@ Page Language="C#" Inherits="_Default" %>
<!DOCTYPE html>
<html>
<head><title><%= GetGlobalResourceObject("Resource", "application_title") %></title></head>
<body>
<form id="form1" runat="server">
  <h1><%= GetGlobalResourceObject("Resource", "application_title") %></h1>
  <p><asp:DropDownList ID="ddlSelectConfiguration" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSelectConfiguration_OnSelectedIndexChanged" /></p>
  <p>
    <asp:LoginView ID="LoginView1" runat="server">
      <LoggedInTemplate><asp:Literal runat="server" Text="<%$ Resources:Resource, text_loggedIn %>" /> <asp:LoginName runat="server" /></LoggedInTemplate>
    </asp:LoginView>
    <asp:LoginStatus ID="LoginStatus1" runat="server" LoginText="Logg inn" LogoutText="Logg ut" OnLoggedOut="LoginStatus1_LoggedOut" />
  </p>
  <ul>
    <li><asp:HyperLink ID="lnkTemplates" runat="server" NavigateUrl="~/Templates.aspx" Text="<%$ Resources:Resource, link_templates %>" /></li>
    <li><asp:HyperLink ID="lnkCategories" runat="server" NavigateUrl="~/eDocument/ReferenceImplementation/AvailableTemplates.aspx" Text="<%$ Resources:Resource, link_categories %>" /></li>
    <li><a href="Instances.aspx"><%= GetGlobalResourceObject("Resource", "link_instances") %></a></li>
    <li><a href="eDocument/ReferenceImplementation/Workflow/startWorkflow.aspx">Arbeidsflyt</a></li>
  </ul>
  <asp:LoginView ID="LoginView2" runat="server">
    <LoggedInTemplate>
      <asp:LinkButton ID="lnkProfileData" runat="server" OnClick="lnkProfileData_OnClick" Text="<%$ Resources:Resource, link_profiledata %>" />
      <asp:LinkButton ID="lnkDeleteProfile" runat="server" OnClick="lnkDeleteProfile_OnClick" Text="<%$ Resources:Resource, link_deleteprofile %>" />
    </LoggedInTemplate>
  </asp:LoginView>
</form>
</body>
</html>
