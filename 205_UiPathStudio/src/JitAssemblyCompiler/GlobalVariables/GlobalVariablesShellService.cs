using System.Collections.Generic;
using UiPath.Studio.Contracts;
using UiPath.Studio.JitAssemblyCompiler.Services;
using UiPath.Studio.Plugin.Workflow.Contracts.GlobalVariables;

namespace UiPath.Studio.JitAssemblyCompiler.GlobalVariables
{
    /// <summary>
    /// The project's compiled global-variables assemblies: the .dll files of its local data's
    /// GlobalVariables folder.
    /// </summary>
    public sealed class GlobalVariablesShellService : IGlobalVariablesShellService
    {
        public IEnumerable<string> GetAssemblies(IProject project) => JitAssemblyShellService.AssembliesIn(project, "GlobalVariables");
    }
}
