/*
 * Picks which analyzer callback types the service locator registers, based on the active profile.
 * The console profile gets the command-line analyzer endpoint types, and any other profile gets
 * the workflow analyzer callback.
 */
using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Interfaces;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer;

namespace UiPath.Studio.Project.Analyzer.Services
{
    public static class ServiceRegistry
    {
        public static void Register(IServiceLocator serviceLocator, IProfile profile)
        {
            // The string comparison is exact and case-sensitive, so a key such as "console" takes
            // the else branch.
            if (profile.ProfileKey == "Console")
            {
                serviceLocator.RegisterType<IStudioAnalyzerCallback, ICliAnalyzerCallbackProjectEndpoint, CliAnalyzerCallbackProjectEndpoint>();
                serviceLocator.RegisterType<ICliAnalyzerProjectEndpoint, CliAnalyzerProjectEndpoint>();
            }
            else
            {
                serviceLocator.RegisterType<IStudioAnalyzerCallback, IWorkflowAnalyzerCallback, WorkflowAnalyzerCallback>();
            }
        }
    }
}
