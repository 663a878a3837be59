/*
 * Declares a contract that maps a project to a sequence of assembly strings, plus one
 * global-variables assembly string.
 */
using System.Collections.Generic;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Contracts.GeneratedAssemblies
{
    public interface IGeneratedAssembliesShellService
    {
        IEnumerable<string> GetAssemblies(IProject project);
        string GetGlobalVariablesAssembly(IProject workflowProjectModel);
    }
}
