using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.ProjectCleanup
{
    /// <summary>
    /// Cleans the workflows one after the other, each with its own cleanup.
    /// </summary>
    public class CleanupService : ICleanupService
    {
        private readonly IWorkflowCleanupFactory _workflowCleanupFactory;

        public CleanupService(IWorkflowCleanupFactory workflowCleanupFactory)
        {
            _workflowCleanupFactory = workflowCleanupFactory;
        }

        public virtual async Task CleanupWorkflowsAsync(IEnumerable<string> workflows)
        {
            foreach (var workflow in workflows)
            {
                await _workflowCleanupFactory.Create().Clean(workflow, CancellationToken.None);
            }
        }
    }
}
