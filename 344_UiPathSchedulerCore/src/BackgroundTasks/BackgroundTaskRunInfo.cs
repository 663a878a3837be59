using System;

namespace UiPath.Scheduler.Core.BackgroundTasks;

/// <summary>
/// The ids of a task: its store id and its correlation id.
/// </summary>
public record BackgroundTaskIds(long TaskId, Guid? CorrelationId);

/// <summary>
/// One run of a task and its outcome: the status the result gives (else the task's own), the time
/// the run was scheduled for, its arguments (Input), the error text (Output) and the error
/// (Metadata).
/// </summary>
public class BackgroundTaskRunInfo
{
    public BackgroundTaskRunInfo(IBackgroundTaskInfo task, BackgroundTaskResult result)
    {
        Status = result == null ? task.Status
            : result.IsTimeout ? BackgroundTaskStatus.Timeout
            : result.Status switch
            {
                TaskResultStatus.Success => BackgroundTaskStatus.Successful,
                TaskResultStatus.Faulted => BackgroundTaskStatus.Faulted,
                TaskResultStatus.Canceled => BackgroundTaskStatus.Canceled,
                _ => task.Status
            };
        OriginalScheduledTime = task.ScheduledTime;
        Input = task.Arguments;
        Output = result?.Exception?.Message;
        Metadata = result?.Exception;
    }

    public BackgroundTaskStatus Status { get; set; }

    public DateTime OriginalScheduledTime { get; set; }

    public string Input { get; set; }

    public string Output { get; set; }

    public object Metadata { get; set; }
}
