using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Debugger.HotReload.Services;
using UiPath.Studio.Plugin.Workflow.Debugger.WorkflowTransform.Services;

namespace UiPath.Studio.Plugin.Workflow.Debugger
{
    /// <summary>
    /// The debugger's services of the workflow's application domain, where the designers live (the
    /// workflow domain host calls it): the edits of a paused run's designer, and the mapping of a
    /// generated workflow's activity ids to the designer's.
    /// </summary>
    public static class ServiceRegistry
    {
        public static void RegisterInWorkflowDomain(IServiceLocator serviceLocator, IProfile profile)
        {
            // One per designed workflow: built through WokflowDesignerRuntimeEditService.Factory(workflowPath).
            serviceLocator.RegisterType<IWokflowDesignerRuntimeEditService, WokflowDesignerRuntimeEditService>(RegistrationType.Transient);
            serviceLocator.RegisterType<IIdMapper, IdMapper>(RegistrationType.Transient);
        }
    }
}
