using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Plugin.Workflow.Shared.FindReferences.Models;

namespace UiPath.Studio.Plugin.Workflow.FindReferences.Interfaces
{
    public interface IFindFileReferencesService
    {
        /// <summary>
        /// Find the references of a specific workflow file. This will map the workflow file path
        /// to a collection of ActivityReference.
        /// </summary>
        /// <param name="workflowPath">The full path of the workflow file to search</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>A Dictionary of workflow paths mapped to a collection of ActivityReference</returns>
        public Task<IDictionary<string, IReadOnlyCollection<IActivityReferenceResult>>> FindReferenceAsync(string workflowPath,
                                                                                                            CancellationToken cancellationToken);
        /// <summary>
        /// Removes the given workflows from the project. The progress tracker is optional and may
        /// be null.
        /// </summary>
        public Task<bool> RemoveWorkflows(IReadOnlyCollection<IProjectItem> workflowsToBeRemoved, CancellationToken cancellationToken, ProgressTracker progressTracker = null);
        
        /// <summary>
        /// Get the collection of workflows that are not referenced by any other object within the project.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <param name="progressTracker">The progress tracker</param>
        /// <returns>The collection of IProjectItem that represents the unused workflows</returns>
        public Task<IReadOnlyCollection<IProjectItem>> GetUnusedWorkflows(CancellationToken cancellationToken, ProgressTracker progressTracker = null);
        
        /// <summary>
        /// Callers should check this before using the other members.
        /// </summary>
        public bool IsAvailable { get; }
    }
}
