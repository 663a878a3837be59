/*
 * Registers the code-fix services for the shell process and the project process, in two layers.
 * The mandatory methods register no-op implementations (CodeFixShellEndpointNoOp and
 * CodeFixServiceNoOp) per lifetime scope, with no condition. The feature methods register the real
 * endpoint, service and card view model only when the "EnableCodeFix" flag is on and the profile
 * is not a console profile.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix.Services;
using UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix.ViewModels;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Services;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix;

internal static class ServiceRegistry
{
    public static void RegisterInShellProcess(IServiceLocator serviceLocator, IProfile profile)
    {
        // The same gate is used in RegisterInProjectProcess, so change both together to keep the
        // shell and project registrations in step.
        if (!profile.GetFlag("EnableCodeFix") || ProfileKeys.IsConsole(profile))
        {
            // With the feature off, the shell still resolves a card view model, but it is the
            // inert one, created fresh on each resolution.
            serviceLocator.RegisterType<ICodeFixCardViewModel, CodeFixCardViewModelNoOp>(RegistrationType.Transient);
            return;
        }

        serviceLocator.RegisterType<ICodeFixShellEndpoint, CodeFixShellEndpoint>();
        serviceLocator.RegisterType<ICodeFixCardViewModel, CodeFixCardViewModel>(RegistrationType.Transient);
    }

    public static void RegisterMandatoryInShellProcess(IServiceLocator serviceLocator, IProfile profile)
    {

        serviceLocator.RegisterType<ICodeFixShellEndpoint, CodeFixShellEndpointNoOp>(RegistrationType.InstancePerLifetimeScope);
    }

    /// <summary>
    /// Empty: no shell-side setup is done after registration.
    /// </summary>
    public static void InitializeShellServices(IServiceResolver serviceResolver, IProfile profile)
    {
    }

    public static void RegisterInProjectProcess(IServiceLocator serviceLocator, IProfile profile)
    {
        if (!profile.GetFlag("EnableCodeFix") || ProfileKeys.IsConsole(profile))
        {
            return;
        }

        // Required for getting fix suggestions
        serviceLocator.RegisterType<ICodeFixService, CodeFixService>();
        serviceLocator.RegisterType<ICodeFixProjectEndpoint, CodeFixProjectEndpoint>();
    }

    public static void RegisterMandatoryInProjectProcess(IServiceLocator serviceLocator, IProfile profile)
    {
        serviceLocator.RegisterType<ICodeFixService, CodeFixServiceNoOp>(RegistrationType.InstancePerLifetimeScope);
    }
}
