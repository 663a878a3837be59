/*
 * Background task handler that deletes the blob files of one folder's system bucket for the tenant
 * recorded on the task. Its Guid argument is a folder key, as enqueued by
 * SystemBucketsService.CleanupSystemBucketsFromFolderAsync.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Model.Blobs;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.Application.Buckets;

[BackgroundTaskHandler(HandlerName)]
public class SystemBucketFolderCleanupTaskHandler : ITenantBackgroundTaskHandler<Guid, IUiBackgroundTaskRuntimeInfo>
{
    private const string HandlerName = "SystemBucketFolderCleanup";
    private readonly IBlobFileStorage _blobFileStorage;

    public SystemBucketFolderCleanupTaskHandler(IBlobFileStorage blobFileStorage)
    {
        _blobFileStorage = blobFileStorage;
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(Guid folderKey, IUiBackgroundTaskRuntimeInfo backgroundTask, CancellationToken ct = default)
    {
        // Empty path segments target the bucket root for the folder, so cleanup covers every
        // collection and job path under it. TenantId.Value throws if the task carries no tenant.
        var bucket = new BucketDescriptor
        {
            SystemBucket = new SystemBucket
            {
                FolderKey = folderKey,
                TenantId = backgroundTask.TenantId.Value, 
                PathSegments =  Array.Empty<string>()
            }
        };

        await _blobFileStorage.CleanupBlobFilesAsync(bucket);
        // Reached only after cleanup completes; an exception from storage propagates instead of
        // returning Ok.
        return BackgroundTaskResult.Ok;
    }
    
}
