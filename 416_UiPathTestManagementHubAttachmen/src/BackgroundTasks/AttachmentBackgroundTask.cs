using System;
using UiPath.Scheduler.Core.BackgroundTasks.Model;

namespace UiPath.TestManagementHub.Attachment.Abstractions.BackgroundTasks;

/// <summary>
/// Attachment background task arguments
/// </summary>
public class AttachmentBackgroundTask : BackgroundTaskInfo<Guid?, Guid?>
{
}
