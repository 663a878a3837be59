using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using UiPath.Orchestrator.Core.Model.Blobs;
using UiPath.Orchestrator.Storage;
using UiPath.Storage.Client;

namespace UiPath.Orchestrator.Core.Services.Blobs
{
    /// <summary>
    /// Writes files into buckets over the tenant's storage: a user bucket is a storage bucket named
    /// by its identifier; a system bucket lies in its tenant's storage under the folder key and its
    /// path segments.
    /// </summary>
    public class BucketsManager : ITransientDependency
    {
        private readonly IStorageManager _storageManager;

        public BucketsManager(IStorageManager storageManager)
        {
            _storageManager = storageManager;
        }

        public Task UploadBlobFileAsync(UiBucket bucket, BlobFilePath path, Stream content)
            => UploadBlobFileAsync(new BucketDescriptor { UiBucket = bucket }, path, content);

        public async Task UploadBlobFileAsync(BucketDescriptor bucket, BlobFilePath path, Stream content)
        {
            var location = GetLocation(bucket, path);
            var client = await _storageManager.GetTenantClientAsync(bucket.UiBucket?.TenantId ?? bucket.SystemBucket?.TenantId);
            await client.WriteObjectAsync(location, content);
        }

        private static StorageLocation GetLocation(BucketDescriptor bucket, BlobFilePath path)
        {
            var folders = path.Segments.Take(path.Segments.Length - 1);
            if (bucket.UiBucket != null)
            {
                return new StorageLocation
                {
                    Bucket = new StorageBucket(bucket.UiBucket.Identifier.ToString("N")),
                    ContentPrefix = new StorageContentPrefix(folders),
                    Key = path.FileName,
                };
            }

            var system = bucket.SystemBucket ?? throw new ArgumentException("The bucket names neither a user nor a system bucket.", nameof(bucket));
            return new StorageLocation
            {
                Bucket = new StorageBucket(system.FolderKey.ToString("N")),
                ContentPrefix = new StorageContentPrefix((system.PathSegments ?? Array.Empty<string>()).Concat(folders)),
                Key = path.FileName,
            };
        }
    }
}
