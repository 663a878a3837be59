/*
 * Wraps one migration telemetry operation. Start opens a telemetry scope, exposes its operation so
 * other services can record into it, and seeds it with the current project's packages. FinishAsync
 * adds a failed validation message as an error, then disposes the scope. Start must run before
 * anything reads MigrateProjectOperation or calls FinishAsync, because both depend on state that
 * Start sets.
 */
using System.Threading.Tasks;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.Analytics.Operations;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Services;

internal sealed class MigrationTelemetryService : IMigrationTelemetryService
{
    private readonly IProjectService _projectService;
    private readonly ITelemetryProviderExtended _telemetryProviderExtended;
    private TelemetryOperationScope<MigrateProjectOperation> _telemetryOperationScope;

    public MigrationTelemetryService(
        IProjectService projectService,
        ITelemetryProviderExtended telemetryProviderExtended)
    {
        _projectService     = projectService;
        _telemetryProviderExtended = telemetryProviderExtended;
    }

    public MigrateProjectOperation MigrateProjectOperation { get; private set; }

    public void Start()
    {
        _telemetryOperationScope = _telemetryProviderExtended.CreateTelemetryOperationScope<MigrateProjectOperation>();
        MigrateProjectOperation = _telemetryOperationScope.TelemetryOperation;
        MigrateProjectOperation.SetProjectPackages(_projectService.CurrentProject.AllPackages);
    }
        
    public async Task FinishAsync(ValidationOperationResult result)
    {
        // A null result, passed when the migration threw, adds no error; only a non-Success status
        // does.
        if (result != null && result.ValidationOperationStatus != ValidationOperationStatus.Success)
        {
            MigrateProjectOperation.AddError(result.ValidationMessage);
        }
            
        _telemetryOperationScope.Dispose();
    }
}
