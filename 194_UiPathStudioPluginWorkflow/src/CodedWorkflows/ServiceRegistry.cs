/*
 * Registers the coded-workflow services with the project process's service locator, but only when
 * the profile's "EnableCodedWorkflows" flag is set; otherwise the method returns before
 * registering anything, so none of these interfaces can be resolved from the locator. Each
 * interface is mapped to one implementation, and only the code editor wrapper is given the
 * per-Studio-session registration type, while the rest use the locator's default.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.Debugging;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.DesignBuild;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Views;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows;

public static class ServiceRegistry
{
    public static void RegisterInProjectProcess(IServiceLocator serviceLocator, IProfile profile)
    {
        var isCodeWorkflow = profile.GetFlag("EnableCodedWorkflows");
        if (!isCodeWorkflow)
            return;
        serviceLocator.RegisterType<ICodeFileProjectEndpoint, CodeFileProjectEndpoint>();
        serviceLocator.RegisterType<ICodeEditorRepository, CodeEditorRepository>();
        serviceLocator.RegisterType<ICodeEditorWrapper, CodeEditorWrapper>(RegistrationType.PerStudioSession);
        serviceLocator.RegisterType<IBreakpointDebuggingService, BreakpointDebuggingService>();
        serviceLocator.RegisterType<IDesignBuildService, CSharpDesignBuildService>();
        serviceLocator.RegisterType<IDesignTimeCodeBuilderService, DesignTimeCodeBuilderService>();
        serviceLocator.RegisterType<IDesignTimeCompilerService, DesignTimeCompilerService>();
    }
}
