/*
 * Filters the container's assemblies down to the browsable ones, loads those files by path into a
 * new assembly container backed by an app domain wrapper, and hands that container to the workflow
 * analyzer service.
 */
using System.Linq;
using UiPath.Studio.App.Wrappers;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer
{
    class AnalyzerAssemblyLoaderService : IAnalyzerAssemblyLoaderService
    {
        public AnalyzerAssemblyLoaderService(IAnalyzerAssemblyFilter analyzerAssemblyFilter,
                                             IWorkflowAnalyzerService workflowAnalyzerService)
        {
            _analyzerAssemblyFilter = analyzerAssemblyFilter;
            _workflowAnalyzerService = workflowAnalyzerService;
        }

        public void LoadAssemblies(IAssemblyContainer container)
        {
            // The selector gives the filter each entry's Assembly, and the filter returns details
            // whose Path values are loaded below.
            var assembliesDetails = _analyzerAssemblyFilter.GetBrowsableAssemblies(container.Assemblies, assemblyInfo => assemblyInfo.Assembly);

            // A fresh container is built on every call instead of reusing the one passed in, so
            // only the filtered paths reach the analyzer.
            var assemblyContainer = new AssemblyContainer(new AppDomainWrapper());
            assemblyContainer.LoadAssemblies(assembliesDetails.Select(t => t.Path).ToArray());

            _workflowAnalyzerService.LoadAssemblies(assemblyContainer);

        }

        private readonly IAnalyzerAssemblyFilter _analyzerAssemblyFilter;
        private readonly IWorkflowAnalyzerService _workflowAnalyzerService;
    }
}
