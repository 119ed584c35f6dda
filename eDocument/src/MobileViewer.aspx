<%@ Page Language="C#" Inherits="MobileViewer" MasterPageFile="~/eDocument/ReferenceImplementation/Master.master" %>
<%@ Register TagPrefix="vm" Namespace="eDocument.Viewer.Model" Assembly="eDocument" %>
<%@ Register TagPrefix="vc" Namespace="eDocument.Viewer.Controls" Assembly="eDocument" %>
<asp:Content ContentPlaceHolderID="main" runat="server">
  <vm:ViewerModel ID="ViewerModel" runat="server" OnInitialized="ViewerModel_Initialized" OnSubmitting="ViewerModel_Submitting" OnSubmitted="ViewerModel_Submitted"
    OnSaved="ViewerModel_Saved" OnDelayedSave="ViewerModel_DelayedSave" OnAborted="ViewerModel_Aborted" OnError="ViewerModel_Error"
    OnEffectiveUICultureChanged="ViewerModel_EffectiveUICultureChanged" OnHigherSecurityLevelRequired="ViewerModel_HigherSecurityLevelRequired"
    OnResumeAuthenticationRequired="ViewerModel_ResumeAuthenticationRequired" />
  <vc:DocumentTitle ID="DocumentTitle1" runat="server" />
  <vc:PageTitle ID="PageTitle1" runat="server" />
  <vc:Section ID="Section1" runat="server" />
  <p>
    <vc:NavigatorButton ID="btnMovePrevious" runat="server" Action="Previous" Text="Forrige" />
    <vc:NavigatorButton ID="btnAbort" runat="server" Action="Abort" Text="Avbryt" />
    <vc:ForwardSummarySubmitNavigatorButton ID="btnMoveNext" runat="server" />
    <vc:NavigatorButton ID="btnSaveAndExit" runat="server" Action="SaveAndExit" Text="Lagre og avslutt" />
  </p>
</asp:Content>
