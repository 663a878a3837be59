/*
 * Lists the blobs under a configured storage location in an Azure container and passes each one
 * on, either as a blob URI or as an opened stream. Listing needs a container client. The SAS-URI
 * constructor builds it directly, but the storage-client constructor leaves it unset until
 * InitializeAsync requests read access, so InitializeAsync must finish before enumeration in that
 * case. GetStreamsAsync reuses GetUrisAsync's listing and opens each blob through the storage
 * client.
 */
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Storage.Azure;
using UiPath.Storage.Client;
using UiPath.Storage.Copy.Abstractions;

namespace UiPath.Storage.Copy.Azure
{
    public class AzureDownloader : IDownloader
    {
        private readonly IStorageClient _storageClient;
        private readonly StorageLocation _location;
        private readonly StorageCopyOptions _options;
        /// <summary>
        /// Null until the SAS-URI constructor or InitializeAsync sets it; GetUrisAsync dereferences
        /// it.
        /// </summary>
        private BlobContainerClient _blobContainerClient;

        public AzureDownloader(IStorageClient storageClient, StorageLocation location, StorageCopyOptions options) : this(location, options)
        {
            _storageClient = storageClient;
        }

        /// <summary>
        /// The same SAS URI backs both the listing client and the storage client that later opens
        /// streams.
        /// </summary>
        public AzureDownloader(Uri sasUri, StorageLocation location, StorageCopyOptions options) : this(location, options)
        {
            _blobContainerClient = new BlobContainerClient(sasUri);
            _storageClient = new AzureStorageClient(new BlobServiceClient(sasUri));
        }

        private AzureDownloader(StorageLocation location, StorageCopyOptions options)
        {
            _location = location;
            _options = options;
        }

        public bool CanDownloadFromUri => true;

        public async IAsyncEnumerable<TransferData<Stream>> GetStreamsAsync([EnumeratorCancellation] CancellationToken ct)
        {
            await foreach (var transferData in GetUrisAsync(ct))
            {
                // Cloned so that building the absolute path below leaves the yielded relative
                // location unchanged.
                var location = transferData.Location!.Clone();

                // GetUrisAsync strips the configured prefix levels, so they are put back in front
                // of the blob's relative prefix here.
                var contentPrefix = new StorageContentPrefix(_location.ContentPrefix);
                contentPrefix.Add(location.ContentPrefix);

                location.ContentPrefix = contentPrefix;
                location.Bucket = _location.Bucket;

                var sourceStreams = await _storageClient.GetObjectStreamAsync(location, ct);

                yield return new TransferData<Stream>()
                {
                    Data = sourceStreams,
                    Location = transferData.Location
                };
            }
        }

        public async IAsyncEnumerable<TransferData<Uri>> GetUrisAsync([EnumeratorCancellation] CancellationToken ct)
        {
            // MaxProducerCapacity is only a page-size hint; the service may return fewer blobs per
            // page.
            await foreach (var blobPage in _blobContainerClient.GetBlobsAsync(BlobTraits.None, BlobStates.None, prefix: _location.ToPath('/'), cancellationToken: ct)
                .AsPages(pageSizeHint: _options.MaxProducerCapacity).WithCancellation(ct))
            {
                foreach (var blobs in blobPage.Values)
                {
                    var blobUriBuilder = new BlobUriBuilder(_blobContainerClient.Uri)
                    {
                        BlobName = blobs.Name
                    };

                    yield return new TransferData<Uri>()
                    {
                        Data = blobUriBuilder.ToUri(),
                        Location = GetStorageLocation(blobs.Name)
                    };
                }
            }
        }

        public async Task InitializeAsync(CancellationToken ct = default)
        {
            // Skips the access request when the SAS-URI constructor already built the client.
            if (_blobContainerClient != null) return;

            _blobContainerClient = await GetSourceContainerClientWithReadSASAsync(ct);
        }

        private async Task<BlobContainerClient> GetSourceContainerClientWithReadSASAsync(CancellationToken ct)
        {
            // The cast throws if the storage client does not implement IStorageOffload. The read
            // access expires SASTokenExpirationInHours from now.
            var accessInfo = await ((IStorageOffload)_storageClient).GetObjectAccessInfoAsync(_location, new StorageAccessPolicy
            {
                AccessPolicyMode = StorageAccessMode.Read,
                SharedAccessExpiryTime = DateTimeOffset.UtcNow.AddHours(_options.SASTokenExpirationInHours)
            }, ct);

            return new BlobContainerClient(new Uri(accessInfo.Uri));
        }

        private StorageLocation GetStorageLocation(string blobName)
        {
            // Drops as many leading path segments as the configured prefix has levels. With one
            // level and blob "a/b/c.txt", "b" and "c.txt" remain, giving prefix "b" and key
            // "c.txt".
            var levels = blobName.Split('/').Skip(_location.ContentPrefix.Levels.Count);

            return new StorageLocation()
            {
                ContentPrefix = new StorageContentPrefix(levels.Take(levels.Count() - 1)),
                Key = levels.Last()
            };
        }
    }
}
