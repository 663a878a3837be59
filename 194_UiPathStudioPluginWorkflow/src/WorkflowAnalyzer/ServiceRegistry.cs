using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Interfaces;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer.CLI;

namespace UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer
{
    public static class ServiceRegistry
    {
        /// <summary>
        /// The workflow analyzer's services where the project's workflows are analyzed. The
        /// command-line profile reports the analyzer's messages to the command's output; the other
        /// profiles to the studio.
        /// </summary>
        public static void RegisterProjectServices(IServiceLocator serviceLocator, IProfile profile)
        {
            serviceLocator.RegisterType<IAnalyzerAssemblyFilter, IBrowsableAssemblyFilter, AnalyzerAssemblyFilter>();
            serviceLocator.RegisterType<IAnalyzerAssemblyLoaderService, AnalyzerAssemblyLoaderService>();
            serviceLocator.RegisterType<ITemplateFileInfoToTemplateModelMapper, TemplateFileInfoToTemplateModelMapper>();
            serviceLocator.RegisterType<IWorkflowAnalyzerService, WorkflowAnalyzerService>();
            if (ProfileKeys.IsConsole(profile))
            {
                serviceLocator.RegisterType<IStudioAnalyzerCallback, CliAnalyzerCallback>();
            }
            else
            {
                serviceLocator.RegisterType<IStudioAnalyzerCallback, IWorkflowAnalyzerCallback, WorkflowAnalyzerCallback>();
            }
        }
    }
}
