using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Contracts.ActivitiesGenerator;
using UiPath.Studio.Plugin.Workflow.Contracts.AssemblyGenerator;
using UiPath.Studio.Plugin.Workflow.Contracts.GeneratedAssemblies;

namespace UiPath.Studio.Workflow.Shared.GeneratedAssemblies
{
    /// <summary>
    /// Generates again the project's missing web-service assemblies, then gives every generated
    /// assembly the project has.
    /// </summary>
    public sealed class GeneratedAssembliesRepairService : IGeneratedAssembliesRepairService
    {
        private readonly IWebServiceRepairService _webServiceRepairService;
        private readonly IGeneratedAssembliesShellService _generatedAssembliesShellService;

        public GeneratedAssembliesRepairService(IWebServiceRepairService webServiceRepairService, IGeneratedAssembliesShellService generatedAssembliesShellService)
        {
            _webServiceRepairService = webServiceRepairService;
            _generatedAssembliesShellService = generatedAssembliesShellService;
        }

        public async Task<IEnumerable<string>> RepairAllAssemblies(IProject project, string initiatedBy, IProgress<string> progress)
        {
            Trace.TraceInformation($"Repairing the generated assemblies of {project.FilePath} for {initiatedBy}.");
            await _webServiceRepairService.RepairAllServicesAsync(project, progress);
            return _generatedAssembliesShellService.GetAssemblies(project).ToList();
        }
    }
}
