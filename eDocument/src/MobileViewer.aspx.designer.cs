public partial class MobileViewer
{
    protected global::eDocument.Viewer.Model.ViewerModel ViewerModel;
    protected global::eDocument.Viewer.Controls.DocumentTitle DocumentTitle1;
    protected global::eDocument.Viewer.Controls.PageTitle PageTitle1;
    protected global::eDocument.Viewer.Controls.Section Section1;
    protected global::eDocument.Viewer.Controls.NavigatorButton btnMovePrevious;
    protected global::eDocument.Viewer.Controls.NavigatorButton btnAbort;
    protected global::eDocument.Viewer.Controls.NavigatorButton btnSaveAndExit;
    protected global::eDocument.Viewer.Controls.ForwardSummarySubmitNavigatorButton btnMoveNext;
}
