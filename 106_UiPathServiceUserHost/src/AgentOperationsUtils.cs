/*
 * Extension methods that convert service-side job and process models into the API event and data
 * types that AgentOperations sends to clients.
 */
using UiPath.Service.Api;
using ProjectData = UiPath.Project.ProjectData;

namespace UiPath.Service.UserHost;

internal static class AgentOperationsUtils
{
    public static JobStatusChangedEventArgs ToApiJobStatusChanged(this RunningJobStatus job) => new()
    {
        Status = job.ExecutionStatus.ToStatusValue(),
        StatusText = job.StatusText,
        ForegroundStatus = job.ForegroundStatus,
        ProjectSettings = job.ProjectRuntimeOptions?.ToProjectSettings(),
        Job = new(job.Process?.ToApiProcess(), job.ProjectName, job.JobId),
    };

    public static JobCompletedEventArgs ToApiJobCompleted(this EndedJobStatus job) => new()
    {
        Status = job.Status,
        Exception = job.Status == CompletedStatus.Faulted ? job.Result.Exception : null,
        Job = new(job.Process?.ToApiProcess(), job.ProjectName, job.JobId),
    };

    public static ProcessData ToApiProcess(this PublishedProcess process) =>
        new(process.ProcessName, process.PackageVersion, process.ProcessKey, process.FolderName,
            process.FolderPath, process.ProcessDescription, process.InputArguments,
            process.ProcessSettings.AlwaysRunning);

    private static ProjectSettings ToProjectSettings(this ProjectData.RuntimeOptions options) =>
        new(options.IsPausable);

    private static Api.JobStatus ToStatusValue(this ExecutionStatus status)
    {
        // Pending maps to Running and Paused maps to Paused. Every other execution status maps to
        // Normal.
        return status switch
        {
            ExecutionStatus.Pending => Api.JobStatus.Running,
            ExecutionStatus.Paused => Api.JobStatus.Paused,
            _ => Api.JobStatus.Normal
        };
    }
}
