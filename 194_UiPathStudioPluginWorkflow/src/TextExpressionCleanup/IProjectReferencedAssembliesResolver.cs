/*
 * Resolves assemblies from names: a synchronous call returns the valid ones and an asynchronous
 * call returns the referenced ones.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.TextExpressionCleanup
{
    internal interface IProjectReferencedAssembliesResolver
    {
        IReadOnlyCollection<Assembly> GetValidAssemblies(IEnumerable<string> assembliesNames);

        Task<IReadOnlyCollection<Assembly>> GetReferencedAssemblies(IEnumerable<string> requestedAssembliesNames);
    }
}
