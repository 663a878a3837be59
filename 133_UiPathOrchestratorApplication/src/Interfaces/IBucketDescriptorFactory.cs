/*
 * Contract for building bucket descriptors for the current session's folder, or for a job within
 * it, optionally narrowed to a collection.
 */
using System;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Model.Blobs;

namespace UiPath.Orchestrator.Application.Interfaces;

public interface IBucketDescriptorFactory
{
    Task<BucketDescriptor> GetCurrentFolderBucket(string collection = null);
    Task<BucketDescriptor> GetCurrentJobBucket(Guid jobKey, string collection = null);
}
