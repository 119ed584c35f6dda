<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="galneLin.SecurityServer.Example.Default" %>
<%@ Register Assembly="galneLin.SecurityServer.Web" Namespace="galneLin.SecurityServer.Web.Controls" TagPrefix="ss" %>
<!DOCTYPE html>
<html>
<head><title>galneLin.SecurityServer example</title></head>
<body>
	<form id="form1" runat="server">
		<ss:AuthenticateControl ID="Authenticate" runat="server" Width="400" Height="300" OnAuthenticated="Authenticate_Authenticated" OnError="Control_Error" />
		<ss:SignControl ID="Sign" runat="server" Width="400" Height="300" OnSigning="Sign_Signing" OnSigned="Sign_Signed" OnError="Control_Error" />
		<pre id="result"><asp:Literal ID="Result" runat="server" /></pre>
	</form>
</body>
</html>
