/*
 * Copies a tenant's blob storage between the tenant's own bucket and an intermediary container
 * during a tenant migration, then reports the outcome to a callback URL. ExecuteAsync skips
 * copying when the intermediary connection is a file location and reports success with the
 * database move checksum. Otherwise, MoveStorageAsync picks backup or restore clients by
 * DataMoveCopyType and runs a StorageCopyManager between them. Failed blobs or an exception turn
 * the response into a failure with a reason. The callback is attempted in every case, and the task
 * itself returns Ok.
 */
using UiPath.Scheduler.Core.BackgroundTasks;

using UiPath.Orchestrator.Storage;
using UiPath.Orchestrator.TenantMigrations.Abstractions;
using UiPath.Orchestrator.TenantMigrations.Api;

using Castle.Core.Logging;
using System.Globalization;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Storage.Copy.Azure;
using UiPath.Storage.Copy;
using UiPath.Storage.Client;
using UiPath.Storage.Copy.Abstractions;

namespace UiPath.Orchestrator.TenantMigrations.BackgroundJobs
{
    /// <summary>
    /// Source copies the tenant bucket out to the intermediary storage; Destination copies from the
    /// intermediary storage into the tenant bucket.
    /// </summary>
    public enum DataMoveCopyType
    {
        Source,
        Destination
    }

    [BackgroundTaskHandler("TenantMigrationsStorageMoveTaskHandler")]
    internal class TenantMigrationsStorageMoveTaskHandler : IBackgroundTaskHandler<StorageMoveTaskHandlerArgs, IUiBackgroundTaskRuntimeInfo>
    {
        /// <summary>
        /// First part of the blob prefix in the intermediary container, followed by the tenant
        /// bucket name.
        /// </summary>
        private const string DataStoragePrefix = "DataStorage";

        private readonly IGlobalWorkflowServiceClient _serviceClient;
        private readonly IStorageManager _storageManager;

        /// <summary>
        /// Defaults to a no-op logger, so logging calls work when nothing assigns one.
        /// </summary>
        public ILogger Logger { get; set; } = NullLogger.Instance;

        public TenantMigrationsStorageMoveTaskHandler(IGlobalWorkflowServiceClient serviceClient, IStorageManager storageManager)
        {
            _serviceClient = serviceClient;
            _storageManager = storageManager;
        }

        public async Task<BackgroundTaskResult> ExecuteAsync(StorageMoveTaskHandlerArgs args, IUiBackgroundTaskRuntimeInfo backgroundTask, CancellationToken ct = default)
        {
            // Status starts as Completed and is kept on the failure paths, which only set Success
            // and Reason.
            var response = new TenantMigrationDataMoveResponse
            {
                Status = TenantMigrationRequestStatus.Completed
            };

            try
            {
                // With a file-based intermediary no blobs are copied, and the response carries the
                // checksum from the database move instead.
                if (args.IntermediaryStorageConnection.IsFile)
                {
                    response = TenantMigrationDataMoveResponse.Successful(args.DatabaseMoveChecksum);
                }
                else
                {
                    var storageCopyResult = await MoveStorageAsync(args, ct);

                    // A partial copy counts as a failure; the names and errors of failed blobs
                    // appear only in the log written by MoveStorageAsync.
                    response.Success = !storageCopyResult.FailedBlobs.Any();
                    response.Reason = response.Success
                        ? null
                        : "Some files could not be copied. See the logs for more info";
                }
            }
            catch (Exception ex)
            {
                response.Success = false;
                // The exception message becomes the reason sent back to the caller.
                response.Reason = ex.Message;
            }

            try
            {
                // Delivery errors are caught and dropped, so the task returns Ok whether or not
                // the callback arrived.
                await _serviceClient.SendResponseAsync(new Uri(args.CallbackUrl), response);
            }
            catch (Exception)
            {

            }

            return BackgroundTaskResult.Ok;
        }

        private async Task<StorageCopyResult> MoveStorageAsync(StorageMoveTaskHandlerArgs args, CancellationToken ct)
        {
            // Source means backup, from tenant to intermediary; any other value means restore,
            // from intermediary to tenant.
            var (downloader, uploader) = args.DataMoveCopyType is DataMoveCopyType.Source ? await GetBackupClientsAsync(args)
                                                                                          : await GetRestoreClientsAsync(args);

            var manager = new StorageCopyManager(downloader, uploader, StorageCopyOptions.Default);

            var storageCopyResult = await manager.CopyStorageAsync(ct);

            Logger.InfoFormat(CultureInfo.InvariantCulture, "Transfer completed. Number of failed blobs: {0}", storageCopyResult.FailedBlobs.Count());

            foreach (var failedBlob in storageCopyResult.FailedBlobs)
            {
                Logger.InfoFormat(CultureInfo.InvariantCulture, "{0} failed with error: {1}", failedBlob.BlobName, failedBlob.Error);
            }

            return storageCopyResult;
        }

        private static StorageLocation GetIntermediaryStorageLocation(Uri storageSasUri, string tenantBucketName)
        {
            // The container name is the URI path without leading or trailing slashes, so a path of
            // /migrations/ gives migrations; the query string holding the SAS token is not part of
            // AbsolutePath.
            var containerName = storageSasUri.AbsolutePath.Trim('/');

            // Blobs go under a prefix made of DataStorage and the bucket name, so a restore finds
            // them only when its TenantKey yields the same bucket name as the backup did.
            return new StorageLocation
            {
                Bucket = new(containerName),
                ContentPrefix = new(DataStoragePrefix, tenantBucketName)
            };
        }

        private async Task<(AzureDownloader downloader, AzureUploader uploader)> GetBackupClientsAsync(StorageMoveTaskHandlerArgs args)
        {
            var tenantClient = await _storageManager.GetTenantClientAsync(args.TenantId);
            var bucket = _storageManager.GetTenantBucket(args.TenantKey);

            // An empty content prefix reads the whole tenant bucket.
            var downloader = new AzureDownloader(
                tenantClient,
                new()
                {
                    Bucket = bucket,
                    ContentPrefix = new()
                },
                StorageCopyOptions.Default);

            // The intermediary SAS URI serves both as the uploader's connection and as the source
            // of the container name.
            var uploader = new AzureUploader(args.IntermediaryStorageConnection, GetIntermediaryStorageLocation(args.IntermediaryStorageConnection, bucket.Name), StorageCopyOptions.Default);

            return (downloader, uploader);
        }

        private async Task<(AzureDownloader downloader, AzureUploader uploader)> GetRestoreClientsAsync(StorageMoveTaskHandlerArgs args)
        {
            var tenantBucket = _storageManager.GetTenantBucket(args.TenantKey);

            var downloader = new AzureDownloader(
                args.IntermediaryStorageConnection,
                GetIntermediaryStorageLocation(args.IntermediaryStorageConnection, tenantBucket.Name),
                StorageCopyOptions.Default);

            // Blobs are written to the root of the tenant bucket, mirroring the empty prefix the
            // backup read from.
            var uploader = new AzureUploader(
                await _storageManager.GetTenantClientAsync(args.TenantId),
                new StorageLocation
                {
                    Bucket = new(tenantBucket.Name),
                    ContentPrefix = new()
                },
                StorageCopyOptions.Default);

            return (downloader, uploader);
        }
    }
}
