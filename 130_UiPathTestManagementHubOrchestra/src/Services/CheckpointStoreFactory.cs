/*
 * Creates the blob container client used as the checkpoint store, from the configured storage
 * connection string and container name.
 */
using Azure.Storage.Blobs;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.OrchestratorEventHubMessaging.Services
{
    public class CheckpointStoreFactory : ICheckpointStoreFactory
    {
        public BlobContainerClient Create(OrchestratorEventHubConfiguration config)
            => new(config.StorageConnectionString, config.CheckpointingStorageContainerName);
    }
}
