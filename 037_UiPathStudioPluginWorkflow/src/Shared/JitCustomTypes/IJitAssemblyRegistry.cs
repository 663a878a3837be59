using System.Activities.Expressions;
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

        /// <summary>
        /// Adds a reference to each JIT assembly that the workflow's assembly references lack, so
        /// that its expressions compile against the custom types.
        /// </summary>
        void SetAssemblyReferences(ref IList<AssemblyReference> assemblyReferences);
    }
}
