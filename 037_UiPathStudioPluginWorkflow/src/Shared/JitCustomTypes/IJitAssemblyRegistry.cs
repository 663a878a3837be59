using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.Shared.JitCustomTypes
{
    public interface IJitAssemblyRegistry
    {
        /// <summary>
        /// Handlers are asynchronous, so raising the event may await every subscriber.
        /// </summary>
        event AsyncEventHandler<JitAssembliesEventArgs> JitAssembliesUpdated;

        ValueTask InitializeAsync(string projectDirectory);

        /// <summary>
        /// Scoped to one project directory, like InitializeAsync and the path query.
        /// </summary>
        ValueTask ClearPreviousWorkflowStates(string projectDirectory);

        IReadOnlyCollection<Assembly> GetAllJitAssemblies();

        IReadOnlyCollection<string> GetAllJitAssembliesPaths(string projectDirectory);
    }
}
