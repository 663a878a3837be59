/*
 * Counterpart of DesignerMonitorDispatcher across the MarshalByRef boundary. Once the base has
 * connected to the inner dispatcher, it hands itself back through the duplex Connect call. From
 * then on, the dispatcher's reference-refresh requests arrive here and are passed to the project
 * references tree view model.
 */
using UiPath.Studio.ObjectBrowser.ProjectReferences.Services.Interfaces;
using UiPath.Studio.ObjectBrowser.ProjectReferences.ViewModels.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.ObjectBrowser.ProjectReferences.Services
{
    public class DesignerMonitorDispatcherProxy :
        MarshalByRefServiceProxyBase<IDesignerMonitorDispatcher>,
        IDesignerMonitorDispatcherProxy
    {
        private readonly IProjectReferencesTreeViewModel _projectReferencesViewModel;

        public DesignerMonitorDispatcherProxy(IAppDomainController appDomainController, 
            IProjectReferencesTreeViewModel projectReferencesViewModel) : base(appDomainController)
        {
            _projectReferencesViewModel = projectReferencesViewModel;
        }
        public void NotifyRefreshProjectReferencesRequired(string workflowPath)
        {
            _projectReferencesViewModel.NotifyRefreshProjectReferencesRequired(workflowPath);
        }

        protected override void OnAfterConnectToInnerService()
        {
            // Calling Connect with this proxy is what lets
            // DesignerMonitorDispatcher.NotifyRefreshProjectReferencesRequired reach the view
            // model; the `as` cast means the inner service must implement the duplex interface for
            // this call to succeed.
            base.OnAfterConnectToInnerService();
            (InnerService as IDuplexService<IDesignerMonitorDispatcherProxy>).Connect(this);
        }
    }
}
