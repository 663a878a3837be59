using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.TextExpressionCleanup;
using UiPath.Studio.Plugin.Workflow.TextExpressionCleanup.Services;

namespace UiPath.Studio.ProjectCleanup
{
    /// <summary>
    /// The cleanup service and the closed-file workflow cleanup that it runs, with the resolver of
    /// the assemblies that a workflow's expressions are checked against.
    /// </summary>
    public static class ServiceRegistry
    {
        public static void Register(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<ICleanupService, CleanupService>();
            serviceLocator.RegisterType<IWorkflowCleanupFactory, WorkflowCleanupFactory>();
            serviceLocator.RegisterType<IProjectReferencedAssembliesResolver, ProjectReferencedAssembliesResolver>();
            // A new cleanup per workflow: a cleanup keeps the workflow that it cleans in its fields.
            serviceLocator.RegisterType<ICleanupClosedWorkflow, CleanupClosedWorkflow>(RegistrationType.Transient);
        }
    }
}
