/*
 * Maps many virtual buckets onto one physical bucket. Every location passed in is rewritten so
 * that its bucket becomes the configured bucket, and its content prefix becomes the configured
 * prefix, then the virtual bucket name, then the original prefix. For example, configured bucket
 * "main" with prefix "root", and a location in bucket "logs" with prefix "app" and key "x.txt",
 * becomes bucket "main", prefix root/logs/app, key "x.txt". Object calls rewire and forward to the
 * wrapped client. Bucket-level calls act on the single physical bucket or on the virtual bucket's
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Storage.Client;
using UiPath.Storage.Client.Query;
using System.IO;

namespace UiPath.Storage.Client
{
    public class VirtualBucketStorageClient : IStorageClient, IDisposable
    {
        private readonly IStorageClient _client;
        private readonly VirtualBucketStorageOptions _options;
        /// <summary>
        /// Joined length of the configured prefix, computed once; levels "root" and "t1" give 4 + 2
        /// + 1 separator = 7, and an empty prefix gives 0.
        /// </summary>
        private readonly int _contentPrefixLength;

        /// <summary>
        /// Not public, so instances come from Create, which lets the factory pick the offload
        /// subclass when the client supports it.
        /// </summary>
        protected internal VirtualBucketStorageClient(IStorageClient client, VirtualBucketStorageOptions options)
        {
            _client = client;
            _options = options;
            _contentPrefixLength = _options.ContentPrefix.CalculateLength();
        }

        /// <summary>
        /// The virtual bucket name is ignored. When creation is disallowed, the bucket is reported
        /// as existing without a remote call; otherwise the physical bucket is checked.
        /// </summary>
        public Task<bool> BucketExistsAsync(StorageBucket virtualBucket, CancellationToken cancellationToken = default)
        {
            if (!_options.CanCreateBucket)
            {
                return Task.FromResult(true);
            }

            return _client.BucketExistsAsync(_options.Bucket, cancellationToken);
        }

        /// <summary>
        /// When creation is disallowed this is a no-op, so SafeWriteObjectAsync's create-then-retry
        /// path simply retries. Otherwise it creates the physical bucket.
        /// </summary>
        public Task CreateBucketAsync(StorageBucket virtualBucket, CancellationToken cancellationToken = default)
        {
            if (!_options.CanCreateBucket)
            {
                return Task.CompletedTask;
            }

            return _client.CreateBucketAsync(_options.Bucket, cancellationToken);
        }

        /// <summary>
        /// Unlike BucketExistsAsync, this always checks the physical bucket. If that bucket is
        /// missing, it returns without error.
        /// </summary>
        public async Task DeleteBucketAsync(StorageBucket virtualBucket, CancellationToken cancellationToken = default)
        {
            if (!await _client.BucketExistsAsync(_options.Bucket, cancellationToken))
            {
                return;
            }

            // Builds the same location RewireLocation would produce for an empty prefix. With
            // prefix "root" and name "logs", it cleans everything under root/logs.
            var cleanupRequest = new CleanupFilesRequest
            {
                Location = new StorageLocation
                {
                    Bucket = _options.Bucket,
                    ContentPrefix = new StorageContentPrefix(_options.ContentPrefix, virtualBucket.Name)
                }, 
                DeleteContainer = false,
                BatchSize = _options.BatchSize,
                MaxDegreeOfParallelism = _options.MaxDegreeOfParallelism,
                BoundedCapacity = _options.BoundedCapacity
            };

            await _client.CleanupLocationAsync(cleanupRequest, cancellationToken);
        }

        public Task CleanupLocationAsync(CleanupFilesRequest request, CancellationToken cancellationToken = default)
        {
            // Cloning leaves the caller's request unchanged. The clone keeps the raw
            // delete-container flag, but DeleteContainer is re-evaluated against the rewired
            // location. It is therefore true only when the configured prefix, the virtual bucket
            // name and the original prefix and key are all blank.
            CleanupFilesRequest newRequest = request.Clone();
            newRequest.Location = RewireLocation(request.Location);

            return _client.CleanupLocationAsync(newRequest, cancellationToken);
        }

        public Task<IEnumerable<StorageBucket>> ListBucketsAsync(CancellationToken cancellationToken = default)
        {
            // Virtual buckets are not listed; this always returns an empty sequence without a
            // remote call.
            return Task.FromResult(Enumerable.Empty<StorageBucket>());
        }

        public Task CopyObjectAsync(StorageLocation oldLocation, StorageLocation newLocation, CancellationToken cancellationToken = default)
        {
            // Both ends are rewired, so a copy between two virtual buckets stays inside the one
            // physical bucket under different prefix folders.
            return _client.CopyObjectAsync(RewireLocation(oldLocation), RewireLocation(newLocation), cancellationToken);
        }

        public Task DeleteObjectAsync(StorageLocation location, CancellationToken cancellationToken = default)
        {
            return _client.DeleteObjectAsync(RewireLocation(location), cancellationToken);
        }

        public Task<GetItemsResponse> GetItemsAsync(GetItemsRequest request, CancellationToken cancellationToken = default)
        {
            // Works on a clone so the caller's request and location are not changed.
            GetItemsRequest newRequest = request.Clone();
            newRequest.Location = RewireLocation(request.Location);
            // Adds the characters that rewiring puts in front of paths. With prefix "root", bucket
            // "logs" and a caller value of 0, the result is 4 + 1 + 4 + 0 = 9, the length of
            // "root/logs". With a caller value of 3, it becomes 9 + 3 + 1 = 13.
            newRequest.SystemPrefixLength = (_contentPrefixLength > 0 ? _contentPrefixLength + 1 : 0) + request.Location.Bucket.Name.Length + (request.SystemPrefixLength > 0 ? request.SystemPrefixLength + 1 : 0);

            return _client.GetItemsAsync(newRequest, cancellationToken);
        }
 
        public Task<StorageBlobProperties> GetObjectPropertiesAsync(StorageLocation location, CancellationToken cancellationToken = default)
        {
            return _client.GetObjectPropertiesAsync(RewireLocation(location), cancellationToken);
        }

        public Task<Stream> GetObjectStreamAsync(StorageLocation location, CancellationToken cancellationToken = default)
        {
            return _client.GetObjectStreamAsync(RewireLocation(location), cancellationToken);
        }

        public Task<bool> ObjectExistsAsync(StorageLocation location, CancellationToken cancellationToken = default)
        {
            return _client.ObjectExistsAsync(RewireLocation(location), cancellationToken);
        }

        public Task ReadObjectAsync(StorageLocation location, Stream stream, CancellationToken cancellationToken = default)
        {
            return _client.ReadObjectAsync(RewireLocation(location), stream, cancellationToken);
        }

        public Task WriteObjectAsync(StorageLocation location, Stream stream, CancellationToken cancellationToken = default)
        {
            return _client.WriteObjectAsync(RewireLocation(location), stream, cancellationToken);
        }

        public Task WriteObjectAsync(StorageLocation location, Stream stream, string contentType, CancellationToken cancellationToken = default)
        {
            return _client.WriteObjectAsync(RewireLocation(location), stream, contentType, cancellationToken);
        }

        /// <summary>
        /// Passes straight through, since no location is involved.
        /// </summary>
        public Task TestAsync(CancellationToken cancellationToken = default)
        {
            return _client.TestAsync(cancellationToken);
        }

        /// <summary>
        /// Returns null for null. Otherwise it returns a clone that keeps the key. A blank virtual
        /// bucket name adds no level, because StorageContentPrefix.Add drops whitespace-only
        /// entries; that puts the object directly under the configured prefix.
        /// </summary>
        protected StorageLocation RewireLocation(StorageLocation location)
        {
            if (location == null)
                return null;

            StorageLocation newLocation = location.Clone();
            newLocation.Bucket = _options.Bucket;
            newLocation.ContentPrefix = new StorageContentPrefix(_options.ContentPrefix, location.Bucket.Name).Add(location.ContentPrefix);

            return newLocation;
        }

        /// <summary>
        /// The wrapper owns the inner client and disposes it if it is disposable, so the inner
        /// client should not be shared with code that outlives this wrapper.
        /// </summary>
        public void Dispose()
        {
            (_client as IDisposable)?.Dispose();
        }

        public static VirtualBucketStorageClient Create(IStorageClient client, VirtualBucketStorageOptions options)
        {
            return VirtualBucketStorageClientFactory.Instance.Create(client, options);
        }
    }
}
