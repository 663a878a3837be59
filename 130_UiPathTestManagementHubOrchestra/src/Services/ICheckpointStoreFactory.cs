/*
 * Contract for building, from configuration, the blob container client that holds Event Hub
 * checkpoints.
 */
using Azure.Storage.Blobs;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.OrchestratorEventHubMessaging.Services
{
    public interface ICheckpointStoreFactory
    {
        BlobContainerClient Create(OrchestratorEventHubConfiguration config);
    }
}
