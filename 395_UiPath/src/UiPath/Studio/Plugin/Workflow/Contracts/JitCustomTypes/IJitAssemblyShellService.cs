/*
 * Declares a single-method contract that maps a project to a sequence of assembly strings.
 */
using System.Collections.Generic;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Contracts.JitCustomTypes
{
    public interface IJitAssemblyShellService
    {
        IEnumerable<string> GetAssemblies(IProject project);
    }
}
