using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Tutorial.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Tutorial.Services.Model;

namespace UiPath.Studio.Plugin.Workflow.Tutorial.Services
{
    /// <summary>
    /// The shell side of the workflow tutorial service: each call goes to the service in the
    /// designer's domain. Without that domain nothing is found, read or shown.
    /// </summary>
    internal class WorkflowTutorialServiceProxy : MarshalByRefServiceProxyBase<IWorkflowTutorialService>, IWorkflowTutorialServiceProxy
    {
        public WorkflowTutorialServiceProxy(IAppDomainController appDomainController) : base(appDomainController)
        {
        }

        public FindActivityResult FindActivity(FindActivityArgs args) => InnerService?.FindActivity(args);

        public PropertyInfo GetActivityProperty(FindActivityArgs args, string propertyName) => InnerService?.GetActivityProperty(args, propertyName);

        public void TryEnsureLiteral(FindActivityArgs args, string propertyName) => InnerService?.TryEnsureLiteral(args, propertyName);

        public bool TryScrollIntoView(FindActivityArgs args, bool setAsSelectedItem = false) => InnerService?.TryScrollIntoView(args, setAsSelectedItem) ?? false;
    }
}
