/*
 * Starts project cleanup from the shell side and records how long it takes. CleanProject collects
 * every workflow file of the current project and sends the list to the project process through
 * RemoteExecute. It appends the text log returned from there to the shell's own performance log
 * and finishes that log with telemetry.
 */
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Ipc.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Project.Client.Ipc.Services;
using IWorkflowProjectModel = UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces.IWorkflowProjectModel;

namespace UiPath.Studio.Plugin.Workflow.ProjectCleanup;

internal class ProjectCleanupServiceShellEndpoint : TwoWayShellEndpointBase<IProjectCleanupServiceShellEndpoint, IProjectCleanupServiceProjectEndpoint>, IProjectCleanupServiceShellEndpoint
{
    private readonly IProjectService _projectService;
    private readonly IPerformanceLog _performanceLog;
    private readonly ITelemetryProviderExtended _telemetryProvider;
    private static readonly string PerformanceLog = "ProjectCleanupServiceShellEndpoint";

    public ProjectCleanupServiceShellEndpoint(
        IProjectProcessController processController,
        IProjectService projectService,
        IPerformanceLog performanceLog,
        ITelemetryProviderExtended telemetryProvider)
            : base(processController)
    {
        _projectService = projectService;
        _performanceLog = performanceLog;
        _telemetryProvider = telemetryProvider;
    }

    public async Task CleanProject(CancellationToken cancellationToken = default)
    {
        _performanceLog.GetLog(PerformanceLog).Start();
        using var @_ = _performanceLog.GetLog(PerformanceLog).TrackInterval(operation: nameof(CleanProject));
        // Only workflow projects are cleaned; for any other project, or none, the method returns
        // before contacting the project process.
        if (_projectService.CurrentProject is not IWorkflowProjectModel projectModel)
            return;

        // The caller's cancellation token is wrapped for the remote call, and the wrapper is
        // disposed when the method ends.
        using var token = WrapToken(cancellationToken);
        var workflows = projectModel.GetAllWorkflowFiles();
        var performanceLog = await RemoteExecute(s => s.CleanupProject(workflows, token.Token));

        _performanceLog.GetLog(PerformanceLog).AddText(performanceLog);
        _performanceLog.GetLog(PerformanceLog).Finish(_telemetryProvider, nameof(CleanProject));
    }
}
