/*
 * Contract for loading a list of assembly paths into the process.
 */
using System.Collections.Generic;

namespace UiPath.Studio.ProjectCleanup.Host
{
    public interface IAssemblyResolver
    {
        void LoadAssemblies(IEnumerable<string> referencedAssemblies);
    }
}
