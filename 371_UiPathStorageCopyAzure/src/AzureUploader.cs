using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using UiPath.Storage.Client;
using UiPath.Storage.Copy.Abstractions;
using UiPath.Storage.Azure;


namespace UiPath.Storage.Copy.Azure
{
    public class AzureUploader : IUploader
    {
        private readonly IStorageClient _storageCient;
        private readonly StorageLocation _location;
        private readonly StorageCopyOptions _options;
        private BlobContainerClient _blobWriteContainerClient;
        public AzureUploader(IStorageClient storageClient, StorageLocation location, StorageCopyOptions options) 
            : this(location, options)
        {
            _storageCient = storageClient;
        }

        public AzureUploader(Uri containerSasUri, StorageLocation location, StorageCopyOptions options) 
            : this(location, options)
        {
            _blobWriteContainerClient = new BlobContainerClient(containerSasUri);
            _storageCient = new AzureStorageClient(new BlobServiceClient(containerSasUri));
        }

        private AzureUploader(StorageLocation location, StorageCopyOptions options)
        {
            _location = location;
            _options = options;
        }

        
        public bool CanUploadFromUri => true;

        public async Task UploadFromStreamAsync(TransferData<Stream> streamData, CancellationToken ct)
        {
            // Both upload methods need InitializeAsync to have run first when built from a storage
            // client.
            EnsureInitialized();
            
            // The destination is a clone so the source location in the transfer data keeps its own
            // bucket and prefix; only the copy is rebased under this uploader's bucket and prefix.
            var destination = streamData.Location.Clone();
            destination.Bucket = _location.Bucket;
            var contentPrefix = new StorageContentPrefix(_location.ContentPrefix);
            contentPrefix.Add(streamData.Location.ContentPrefix);
            destination.ContentPrefix = contentPrefix;

            // An object already at the destination is left untouched and the stream is not read,
            // so re-running a transfer skips files that were written before.
            if (await _storageCient.ObjectExistsAsync(destination, ct))
            {
                return;
            }
            
            await _storageCient.SafeWriteObjectAsync(destination, streamData.Data, ct);
        }

        public async Task UploadFromUriAsync(TransferData<Uri> transferData, CancellationToken ct)
        {
            EnsureInitialized();

            var path = _location.ToPath('/') + transferData.Location.ToPath('/');
            var blobClient = _blobWriteContainerClient.GetBlobClient(path);

            if ((await blobClient.ExistsAsync(ct)).Value)
            {
                return;
            }
            
            // The copy runs server-side from the source address; waiting for completion and then
            // refreshing the status is what lets a failed copy surface as an exception instead of
            // passing silently.
            var copyResult = await blobClient.StartCopyFromUriAsync(transferData.Data, new BlobCopyFromUriOptions(), ct);
            
            await copyResult.WaitForCompletionAsync(ct);
            var result = await copyResult.UpdateStatusAsync(ct);

            if (result.IsError)
            {
                throw new StorageCopyException("Error when trying to write the blob: " + result.ReasonPhrase);
            }
        }

        public async Task InitializeAsync(CancellationToken ct = default)
        {
            // The SAS constructor already sets the container client, so only the storage-client
            // path needs to request a signed address.
            if (_blobWriteContainerClient is not null)
            {
                return;
            }

            var offloadLocation = new StorageLocation()
            {
                Bucket = _location.Bucket
            };

            // This cast requires the storage client to also implement IStorageOffload; the write
            // address expires after the configured number of hours.
            var sasUriAccessInfo = await ((IStorageOffload)_storageCient).GetObjectAccessInfoAsync(offloadLocation, new StorageAccessPolicy()
            {
                AccessPolicyMode = StorageAccessMode.Write,
                SharedAccessExpiryTime = DateTimeOffset.UtcNow.AddHours(_options.SASTokenExpirationInHours)
            }, ct);

            _blobWriteContainerClient = new BlobContainerClient(new Uri(sasUriAccessInfo.Uri));
        }

        private void EnsureInitialized()
        {
            if (_blobWriteContainerClient is null)
            {
                throw new Exception("Uploader client was not initialized");
            }
        }
    }
}
