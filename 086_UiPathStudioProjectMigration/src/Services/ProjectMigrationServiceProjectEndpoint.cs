/*
 * Keeps the may-require-cleanup flag on the project side and forwards cleanup requests to the
 * shell endpoint through the proxy inherited from the base class. The flag starts as false until
 * SetMayRequireCleanup is called, so behaviors that check MayRequireCleanup do nothing before
 * then.
 */
using System.Threading.Tasks;

using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Project.Client.Ipc.Services;
using System.Collections.Generic;

namespace UiPath.Studio.ProjectMigration.Services
{
    internal sealed class ProjectMigrationServiceProjectEndpoint : TwoWayProjectEndpointBase<IProjectMigrationServiceShellEndpoint>, IProjectMigrationServiceProjectEndpoint
    {
        private bool _mayRequireCleanup;

        public bool MayRequireCleanup => _mayRequireCleanup;

        public Task<bool> GetMayRequireCleanup()
        {
            return Task.FromResult(_mayRequireCleanup);
        }

        public Task SetMayRequireCleanup(bool mayRequireCleanup)
        {
            _mayRequireCleanup = mayRequireCleanup;
            return Task.CompletedTask;
        }

        public Task<bool> CleanupWorkflowsWithConfirmation(IReadOnlyCollection<string> errors,
            IReadOnlyCollection<string> imports)
        {
            // Errors and imports pass through unchanged, and the returned bool comes from the
            // shell side.
            return _proxy.CleanupWorkflowsWithConfirmation(errors, imports);
        }
    }
}
