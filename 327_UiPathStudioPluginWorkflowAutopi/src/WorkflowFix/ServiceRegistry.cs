/*
 * Registers the workflow fix services with the service locator for the Studio shell and project
 * processes, gated on the EnableWorkflowFix profile flag. The shell side gets the error service,
 * panel manager, card and panel view models and the shell endpoint, and the project side gets the
 * fix service and project endpoint. A no-op shell endpoint is registered regardless of the flag,
 * and the panel manager is resolved eagerly at initialization.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowFix.Services;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Services;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.ViewModels;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix;

internal static class ServiceRegistry
{
    public static void RegisterInShellProcess(IServiceLocator serviceLocator, IProfile profile)
    {
        // With the flag off nothing is registered here, so the shell endpoint is whatever
        // RegisterMandatoryInShellProcess registered.
        if (!profile.GetFlag("EnableWorkflowFix"))
        {
            return;
        }

        serviceLocator.RegisterType<IActiveDocumentErrorService, ActiveDocumentErrorService>();
        serviceLocator.RegisterType<IWorkflowFixPanelManager, WorkflowFixPanelManager>();
        // The card and panel view models are new on every resolve: a card per error, and a panel per
        // loaded project, which the panel manager disposes with its panel.
        serviceLocator.RegisterType<IWorkflowFixCardViewModel, WorkflowFixCardViewModel>(RegistrationType.Transient);
        serviceLocator.RegisterType<IWorkflowFixPanelViewModel, WorkflowFixPanelViewModel>(RegistrationType.Transient);
        serviceLocator.RegisterType<IWorkflowFixShellEndpoint, WorkflowFixShellEndpoint>();
    }

    public static void RegisterMandatoryInShellProcess(IServiceLocator serviceLocator, IProfile profile)
    {
        // Registered without checking the flag, so IWorkflowFixShellEndpoint can still be resolved
        // when the feature is off.
        serviceLocator.RegisterType<IWorkflowFixShellEndpoint, WorkflowFixShellEndpointNoOp>(RegistrationType.Transient);
    }

    public static void InitializeShellServices(IServiceResolver serviceResolver, IProfile profile)
    {
        // The panel manager is not created for console profiles, even with the flag on.
        if (!profile.GetFlag("EnableWorkflowFix") || ProfileKeys.IsConsole(profile))
        {
            return;
        }

        // Initialize the service so it can listen to events
        serviceResolver.TryResolveType<IWorkflowFixPanelManager>();
    }

    public static void RegisterInProjectProcess(IServiceLocator serviceLocator, IProfile profile)
    {
        if (!profile.GetFlag("EnableWorkflowFix"))
        {
            return;
        }

        serviceLocator.RegisterType<IWorkflowFixService, WorkflowFixService>();
        serviceLocator.RegisterType<IWorkflowFixProjectEndpoint, WorkflowFixProjectEndpoint>();
    }
}
