/*
 * Telemetry contract for a project migration that exposes the tracked operation. Start and
 * FinishAsync bracket the operation, and FinishAsync receives the final validation result.
 */
using System.Threading.Tasks;
using UiPath.Studio.Analytics.Operations;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Services
{
    internal interface IMigrationTelemetryService
    {
        MigrateProjectOperation MigrateProjectOperation { get; }
        void Start();
        Task FinishAsync(ValidationOperationResult result);
    }
}
