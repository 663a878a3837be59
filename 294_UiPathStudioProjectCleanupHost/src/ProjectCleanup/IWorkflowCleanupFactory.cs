using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.ProjectCleanup
{
    /// <summary>
    /// Makes the cleanup of one workflow file; a new one for each workflow, since a cleanup keeps the
    /// workflow that it cleans.
    /// </summary>
    public interface IWorkflowCleanupFactory
    {
        IWorkflowCleanup Create();
    }

    /// <summary>
    /// Cleans one workflow file on disk.
    /// </summary>
    public interface IWorkflowCleanup
    {
        Task Clean(string workflowFilePath, CancellationToken cancellationToken);
    }
}
