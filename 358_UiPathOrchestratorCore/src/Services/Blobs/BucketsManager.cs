using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using UiPath.Orchestrator.Core.Enums;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Model.Blobs;
using UiPath.Orchestrator.Storage;
using UiPath.Storage.Client;
using UiPath.Storage.Client.Query;

namespace UiPath.Orchestrator.Core.Services.Blobs
{
    /// <summary>
    /// Writes files into buckets over the tenant's storage: a user bucket is a storage bucket named
    /// by its identifier; a system bucket lies in its tenant's storage under the folder key and its
    /// path segments.
    /// </summary>
    public class BucketsManager : IBlobFileStorage, ITransientDependency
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
            var client = await GetClientAsync(bucket);
            await client.WriteObjectAsync(location, content);
        }

        /// <summary>
        /// The files or directories under the prefix, named by their paths below the bucket's own
        /// root (a system bucket's path segments are not part of them).
        /// </summary>
        public async Task<IEnumerable<BlobFileInfo>> GetBlobFilesAsync(BucketDescriptor bucket, BlobListAllFilesArgs args)
        {
            var directory = GetLocation(bucket, args.Prefix ?? BlobFilePath.ParseDirectory("/"), isDirectory: true);
            var root = GetLocation(bucket, BlobFilePath.ParseDirectory("/"), isDirectory: true).ContentPrefix.ToString();
            var client = await GetClientAsync(bucket);
            using var response = await client.GetItemsAsync(new GetItemsRequest
            {
                Location = directory,
                ItemQueryType = args.BlobsQueryType switch
                {
                    BlobsQueryType.DirectoryOnly => ItemQueryType.DirectoriesNonRecursive,
                    BlobsQueryType.AllFiles => ItemQueryType.FilesFlatRecursive,
                    _ => ItemQueryType.FilesNonRecursive,
                },
                Skip = args.Skip,
                Take = args.Top,
                Filter = new GetItemsFilter { FileNameGlob = args.FileNameGlob },
            });

            return response.Items.Select(item => new BlobFileInfo
            {
                FullPath = root.Length > 0 && item.FullName.StartsWith(root + "/", StringComparison.Ordinal) ? item.FullName.Substring(root.Length + 1) : item.FullName,
                ContentType = item.ContentType,
                Size = item.Size,
                IsDirectory = item.ItemType == BlobItemType.Directory,
            }).ToList();
        }

        /// <summary>
        /// A link under the base address to the file's path, telling the access mode and the
        /// expiry in its query; it carries no signature, so the link's holder authenticates as
        /// for any other call. A write sends the content type given.
        /// </summary>
        public Task<UiBlobFileAccessUri> GetBlobFileAccessUriAsync(BucketDescriptor bucket, BlobFilePath path, BlobAccessMode accessMode, string contentType, TimeSpan expiry, Uri baseUri)
        {
            var expiresAt = DateTimeOffset.UtcNow.Add(expiry);
            var address = new UriBuilder(baseUri ?? throw new ArgumentNullException(nameof(baseUri)));
            address.Path = address.Path.TrimEnd('/') + "/" + string.Join("/", path.Segments.Select(Uri.EscapeDataString));
            address.Query = $"am={accessMode}&ex={Uri.EscapeDataString(expiresAt.ToString("o"))}";
            var access = new UiBlobFileAccessUri
            {
                Uri = address.Uri.AbsoluteUri,
                Verb = accessMode == BlobAccessMode.Write ? "PUT" : "GET",
            };
            if (accessMode == BlobAccessMode.Write && !string.IsNullOrEmpty(contentType))
            {
                access.Headers["Content-Type"] = contentType;
            }

            return Task.FromResult(access);
        }

        /// <summary>
        /// Deletes every file under the bucket's path; a system bucket with no path segments is the
        /// folder's whole storage bucket, which goes too.
        /// </summary>
        public async Task CleanupBlobFilesAsync(BucketDescriptor bucket)
        {
            var client = await GetClientAsync(bucket);
            await client.CleanupLocationAsync(new CleanupFilesRequest
            {
                Location = GetLocation(bucket, BlobFilePath.ParseDirectory("/"), isDirectory: true),
                DeleteContainer = true,
            });
        }

        public async Task DeleteBlobFileAsync(BucketDescriptor bucket, BlobFilePath path)
        {
            var client = await GetClientAsync(bucket);
            await client.DeleteObjectAsync(GetLocation(bucket, path));
        }

        private Task<IStorageClient> GetClientAsync(BucketDescriptor bucket)
            => _storageManager.GetTenantClientAsync(bucket.UiBucket?.TenantId ?? bucket.SystemBucket?.TenantId);

        /// <summary>
        /// A directory's location has its segments as prefix levels and no key.
        /// </summary>
        private static StorageLocation GetLocation(BucketDescriptor bucket, BlobFilePath path, bool isDirectory = false)
        {
            var folders = isDirectory ? path.Segments : path.Segments.Take(path.Segments.Length - 1);
            var key = isDirectory ? null : path.FileName;
            if (bucket.UiBucket != null)
            {
                return new StorageLocation
                {
                    Bucket = new StorageBucket(bucket.UiBucket.Identifier.ToString("N")),
                    ContentPrefix = new StorageContentPrefix(folders),
                    Key = key,
                };
            }

            var system = bucket.SystemBucket ?? throw new ArgumentException("The bucket names neither a user nor a system bucket.", nameof(bucket));
            return new StorageLocation
            {
                Bucket = new StorageBucket(system.FolderKey.ToString("N")),
                ContentPrefix = new StorageContentPrefix((system.PathSegments ?? Array.Empty<string>()).Concat(folders)),
                Key = key,
            };
        }
    }
}
