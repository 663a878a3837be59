using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Sap.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Sap.Connector.Services;

namespace UiPath.TestManagementHub.Sap.Connector.BackgroundTasks;

/// <summary>
/// Refreshes the heatmap data of a project's SAP connection, keeping the weights it has stored.
/// </summary>
[BackgroundTaskHandler(SapBackgroundTaskHeatmapSyncService.HandlerName)]
public class SapBackgroundTaskHeatmapSyncService(
    ISapConfigurationService sapConfigurationService,
    ILogger<SapBackgroundTaskHeatmapSyncService> logger)
    : IBackgroundTaskHandler<SapBackgroundTaskHeatmapSyncService.SapHeatmapSyncArgsBag, SapBackgroundTask>
{
    public const string HandlerName = "SapHeatmapSync";

    public class SapHeatmapSyncArgsBag
    {
        public Guid ProjectId { get; set; }
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(SapHeatmapSyncArgsBag args, SapBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        try
        {
            SapHeatmapSettingsResponse settings = await sapConfigurationService.GetSapHeatmapSettings(args.ProjectId);
            await sapConfigurationService.UpdateSapConfigurationHeatmapSettingsByProjectIdAsync(args.ProjectId, new SapHeatmapSettingsRequest
            {
                User = settings.User,
                Execution = settings.Execution,
                Time = settings.Time,
                Object = settings.Object,
                Intensity = settings.Intensity
            });
            return BackgroundTaskResult.Ok;
        }
        catch (Exception e)
        {
            logger.LogError(e, "Heatmap sync of project {ProjectId} failed", args.ProjectId);
            return BackgroundTaskResult.Failed(e);
        }
    }
}
