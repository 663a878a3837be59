/*
 * Defines the contract for a cleanup flag and a cleanup request over IPC. The flag can be read
 * through a synchronous property or through asynchronous get and set calls.
 */
using System.Threading.Tasks;

using UiPath.Studio.Ipc.Shared;
using System.Collections.Generic;

namespace UiPath.Studio.ProjectMigration.Services
{
    public interface IProjectMigrationServiceProjectEndpoint : IIpcHandshake
    {
        Task SetMayRequireCleanup(bool mayRequireCleanup);

        Task<bool> GetMayRequireCleanup();

        bool MayRequireCleanup { get; }

        Task<bool> CleanupWorkflowsWithConfirmation(IReadOnlyCollection<string> errors,
            IReadOnlyCollection<string> imports);
    }
}
