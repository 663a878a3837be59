/*
 * Registers the text-expression cleanup services in a service locator, split by process. The shell
 * process gets the shell endpoint and the validation errors parser. The project process gets the
 * project endpoint, the referenced-assemblies resolver and the two cleanup implementations.
 */
using UiPath.CoreIpc;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Contracts.TextExpressionCleanup;
using UiPath.Studio.Plugin.Workflow.TextExpressionCleanup.Services;

namespace UiPath.Studio.Plugin.Workflow.TextExpressionCleanup
{
    public static class ServiceRegistry
    {
        public static void RegisterInShellProcess(IServiceLocator serviceLocator)
        {
            // The shell endpoint type is registered under two interfaces, with singleton lifetime.
            serviceLocator.RegisterType<ITextExpressionCleanupServiceShellEndpoint, IWorkflowsCleanupService, TextExpressionCleanupServiceShellEndpoint>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IValidationErrorsParser, ValidationErrorsParser>();
        }

        public static void RegisterInProjectProcess(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<ITextExpressionCleanupServiceProjectEndpoint, TextExpressionCleanupServiceProjectEndpoint>();
            serviceLocator.RegisterType<IProjectReferencedAssembliesResolver, ProjectReferencedAssembliesResolver>();
            // Each cleanup object keeps per-call state (file path, loaded builder, initial
            // imports), so every dependency gets its own instance.
            serviceLocator.RegisterType<ICleanupClosedWorkflow, CleanupClosedWorkflow>(RegistrationType.InstancePerDependency); 
            serviceLocator.RegisterType<ICleanupDesignerOpenedWorkflow, CleanupDesignerOpenedWorkflow>(RegistrationType.InstancePerDependency);
        }
    }
}
