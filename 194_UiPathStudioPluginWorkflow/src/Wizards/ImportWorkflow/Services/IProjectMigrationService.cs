/*
 * Contract that migrates a described project asynchronously, with optional cancellation, and
 * yields a string result.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Models;

namespace UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Services
{
    public interface IProjectMigrationService
    {
        Task<string> MigrateAsync(IMigratedProject migratedProject, CancellationToken cancellationToken = default);
    }
}
