/*
 * Declares a contract that takes a project and returns a sequence of assembly strings.
 */
using System.Collections.Generic;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Contracts.GlobalVariables
{
    public interface IGlobalVariablesShellService
    {
        IEnumerable<string> GetAssemblies(IProject project);
    }
}
