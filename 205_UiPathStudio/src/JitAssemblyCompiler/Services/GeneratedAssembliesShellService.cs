using System.Collections.Generic;
using System.IO;
using System.Linq;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Contracts.GeneratedAssemblies;
using UiPath.Studio.Plugin.Workflow.Contracts.GlobalVariables;
using UiPath.Studio.Plugin.Workflow.Contracts.JitCustomTypes;
using UiPath.Studio.Plugin.Workflow.Shared.ActivitiesGenerator;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Service;

namespace UiPath.Studio.JitAssemblyCompiler.Services
{
    /// <summary>
    /// Every generated assembly of the project that is on disk: its web services', then its custom
    /// types' and its global variables'.
    /// </summary>
    public sealed class GeneratedAssembliesShellService : IGeneratedAssembliesShellService
    {
        private readonly IWebServiceFileManager _webServiceFileManager;
        private readonly IJitAssemblyShellService _jitAssemblyShellService;
        private readonly IGlobalVariablesShellService _globalVariablesShellService;

        public GeneratedAssembliesShellService(IWebServiceFileManager webServiceFileManager, IJitAssemblyShellService jitAssemblyShellService,
            IGlobalVariablesShellService globalVariablesShellService)
        {
            _webServiceFileManager = webServiceFileManager;
            _jitAssemblyShellService = jitAssemblyShellService;
            _globalVariablesShellService = globalVariablesShellService;
        }

        public IEnumerable<string> GetAssemblies(IProject project) =>
            (project.ReferencedWebServices ?? Enumerable.Empty<IWebServiceReference>())
                .Select(s => _webServiceFileManager.GetGeneratedAssemblyPath(s.ToProjectWebService(), project.LocalDataDirectory))
                .Where(File.Exists)
                .Concat(_jitAssemblyShellService.GetAssemblies(project))
                .Concat(_globalVariablesShellService.GetAssemblies(project))
                .ToList();

        public string GetGlobalVariablesAssembly(IProject workflowProjectModel) =>
            _globalVariablesShellService.GetAssemblies(workflowProjectModel).FirstOrDefault();
    }
}
