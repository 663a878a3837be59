using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Enums;
using UiPath.Orchestrator.Core.Model.Blobs;

namespace UiPath.Orchestrator.Core.Interfaces
{
    /// <summary>
    /// The files of user and system buckets: listing, access links, removal.
    /// </summary>
    public interface IBlobFileStorage
    {
        Task<IEnumerable<BlobFileInfo>> GetBlobFilesAsync(BucketDescriptor bucket, BlobListAllFilesArgs args);

        Task<UiBlobFileAccessUri> GetBlobFileAccessUriAsync(BucketDescriptor bucket, BlobFilePath path, BlobAccessMode accessMode, string contentType, TimeSpan expiry, Uri baseUri);

        Task CleanupBlobFilesAsync(BucketDescriptor bucket);

        Task DeleteBlobFileAsync(BucketDescriptor bucket, BlobFilePath path);
    }
}
