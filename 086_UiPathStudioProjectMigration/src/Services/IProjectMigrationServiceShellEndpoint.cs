using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Studio.ProjectMigration.Services
{
    /// <summary>
    /// Shell side of the project migration service: asks the user whether to clean up the
    /// workflows of a migrated project, and answers whether they did.
    /// </summary>
    public interface IProjectMigrationServiceShellEndpoint
    {
        Task<bool> CleanupWorkflowsWithConfirmation(IReadOnlyCollection<string> errors,
            IReadOnlyCollection<string> imports);
    }
}
