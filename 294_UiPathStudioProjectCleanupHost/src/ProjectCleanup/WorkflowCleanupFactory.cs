using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.TextExpressionCleanup;

namespace UiPath.Studio.ProjectCleanup
{
    /// <summary>
    /// No designer is open in this process: every workflow is cleaned as a closed file, read from disk
    /// and saved back when its references or imports change. It is cleaned with no missing
    /// references of its own.
    /// </summary>
    internal sealed class WorkflowCleanupFactory : IWorkflowCleanupFactory
    {
        private readonly Func<ICleanupClosedWorkflow> _cleanupClosedWorkflowFactory;

        public WorkflowCleanupFactory(Func<ICleanupClosedWorkflow> cleanupClosedWorkflowFactory)
        {
            _cleanupClosedWorkflowFactory = cleanupClosedWorkflowFactory;
        }

        public IWorkflowCleanup Create() => new ClosedWorkflowCleanup(_cleanupClosedWorkflowFactory());

        private sealed class ClosedWorkflowCleanup : IWorkflowCleanup
        {
            private readonly ICleanupClosedWorkflow _cleanupWorkflow;

            public ClosedWorkflowCleanup(ICleanupClosedWorkflow cleanupWorkflow)
            {
                _cleanupWorkflow = cleanupWorkflow;
            }

            public Task Clean(string workflowFilePath, CancellationToken cancellationToken) =>
                _cleanupWorkflow.Clean(workflowFilePath, Array.Empty<string>(), cancellationToken);
        }
    }
}
