using System.Collections.Generic;
using UiPath.Storage.Client;

namespace UiPath.TestManagementHub.Attachment.Abstractions.BackgroundTasks;

/// <summary>
/// Arguments for the storage location delete background task
/// </summary>
public sealed class StorageLocationDeleteBackgroundTaskArgs
{
    /// <summary>
    /// List of storage locations to be deleted
    /// </summary>
    public IEnumerable<StorageLocation> Locations { get; set; }
}
