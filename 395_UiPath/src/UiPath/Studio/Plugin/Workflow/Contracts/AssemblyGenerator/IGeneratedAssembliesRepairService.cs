using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Contracts.AssemblyGenerator
{
    /// <summary>
    /// Repairs the project's generated assemblies and gives the paths of those it then has.
    /// </summary>
    public interface IGeneratedAssembliesRepairService
    {
        Task<IEnumerable<string>> RepairAllAssemblies(IProject project, string initiatedBy, IProgress<string> progress);
    }
}
