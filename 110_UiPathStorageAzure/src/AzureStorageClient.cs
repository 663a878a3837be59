/*
 * Implements the storage client and offload contracts on Azure Blob Storage, where buckets map to
 * containers and locations to blobs through the bucket and location conversion helpers. Every
 * service call goes through one BlobServiceClient. That client is either passed in or built from a
 * connection string whose custom options set the service version, retry policy and identity. Azure
 * failures for a missing container, a missing blob or an invalid name are rethrown as
 * StorageException. Listing walks the blob hierarchy one level at a time, and cleanup streams blob
 * names into a bounded parallel delete pipeline. The access-info methods return signed URLs, using
 * the account key, a user delegation key or a Data Lake directory signature.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using System.Collections.Generic;
using System.Linq;
using UiPath.Storage.Client;
using UiPath.Storage.Client.Query;
using Azure;
using Azure.Storage;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Blobs.Specialized;
using Azure.Storage.Sas;
using Azure.Identity;
using BlobItem = UiPath.Storage.Client.Query.BlobItem;

namespace UiPath.Storage.Azure
{
    /// <summary>
    /// One instance wraps one storage account; all bucket and object calls are relative to that
    /// account's service endpoint.
    /// </summary>
    public class AzureStorageClient : IStorageClient, IStorageOffload
    {
         /// <summary>
         /// Set by both constructors and never replaced; every container and blob client is derived
         /// from it.
         /// </summary>
         private readonly BlobServiceClient _azureClient;
        /// <summary>
        /// Stays null when the instance is built from a ready BlobServiceClient, so features that
        /// need parsed settings, such as directory signatures, are unavailable then.
        /// </summary>
        private AzureStorageClientOptions _options;

        public AzureStorageClient(BlobServiceClient azureClient)
        {
            _azureClient = azureClient;
        }

        /// <summary>
        /// Parses the custom options first because they choose the service version, retry settings
        /// and credential before the service client can be created.
        /// </summary>
        public AzureStorageClient(string connectionString)
        {
            _options = AzureStorageClientOptions.Parse(connectionString);
            // With no version in the options, the client is pinned to V2023_11_03 rather than the
            // SDK's default.
            BlobClientOptions blobClientOptions = _options.ServiceVersion is not null 
                ? new BlobClientOptions(_options.ServiceVersion.Value) 
                : new BlobClientOptions(BlobClientOptions.ServiceVersion.V2023_11_03);
            
            // Each retry value has a default when absent: 2 s base delay, 5 retries, 10 s maximum
            // delay and 100 s network timeout. For example, leaving all of them out gives
            // exponential backoff starting at 2 s and capped at 10 s.
            blobClientOptions.Retry.Delay = TimeSpan.FromSeconds(_options.RetryDelay ?? 2);
            blobClientOptions.Retry.MaxRetries = _options.RetryMaxRetries ?? 5;
            blobClientOptions.Retry.Mode = global::Azure.Core.RetryMode.Exponential;
            blobClientOptions.Retry.MaxDelay = TimeSpan.FromSeconds(_options.RetryMaxDelay ?? 10);
            blobClientOptions.Retry.NetworkTimeout = TimeSpan.FromSeconds(_options.RetryNetworkTimeout ?? 100);
            blobClientOptions.GeoRedundantSecondaryUri = _options.SecondaryUri;

            // Managed identity is checked before workload identity, so if both flags are set the
            // managed identity with the configured client id wins.
            if (_options.UseManagedIdentity)
            {
                var credential = new ManagedIdentityCredential(_options.ClientId);
                _azureClient = new BlobServiceClient(_options.Uri, credential, blobClientOptions);
            }
            else if (_options.UseWorkloadIdentity)
            {
                var credential = new WorkloadIdentityCredential();
                _azureClient = new BlobServiceClient(_options.Uri, credential, blobClientOptions);
            }
            else
            {
                // Only the plain key-based path uses the connection string itself, and the custom
                // options are stripped first so the SDK parser sees only keys it knows.
                _azureClient = new BlobServiceClient(AzureStorageClientOptions.GetConnectionStringWithoutCustomOptions(connectionString), blobClientOptions);
            }
        }

        internal BlobServiceClient ServiceClient => _azureClient;

        /// <summary>
        /// Uses an account-info request as a cheap probe. Any failure, including network or auth
        /// errors, is reported as an invalid client.
        /// </summary>
        public async Task TestAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                await _azureClient.GetAccountInfoAsync(cancellationToken);
            }
            catch(Exception ex)
            {
                throw StorageException.InvalidClient(ex);
            }
        }

        public async Task<IEnumerable<StorageBucket>> ListBucketsAsync(CancellationToken cancellationToken = default)
        {
            List<StorageBucket> results = new List<StorageBucket>();
            // Pages through every container in the account. Only the name is copied into the
            // result.
            await foreach (var container in _azureClient.GetBlobContainersAsync(BlobContainerTraits.Metadata, cancellationToken: cancellationToken))
            {
                results.Add(new StorageBucket { Name = container.Name });
            }
            return results;
        }

        public async Task<bool> BucketExistsAsync(StorageBucket bucket, CancellationToken cancellationToken = default)
        {
            return await GetContainer(bucket).ExistsAsync(cancellationToken);
        }

        public async Task CreateBucketAsync(StorageBucket bucket, CancellationToken cancellationToken = default)
        {
            try
            {
                // Creating is idempotent: an existing container is left alone rather than causing
                // an error, and the container is created without public access.
                await GetContainer(bucket).CreateIfNotExistsAsync(PublicAccessType.None, null, null, cancellationToken);
            }
            catch (global::Azure.RequestFailedException ex) when (ex.InvalidResourceName())
            {
                throw StorageException.InvalidResourceName(ex, bucket);
            }
        }

        public async Task DeleteBucketAsync(StorageBucket bucket, CancellationToken cancellationToken = default)
        {
            // Deleting a missing container is not an error.
            await GetContainer(bucket).DeleteIfExistsAsync(null, cancellationToken);
        }

        public async Task<bool> ObjectExistsAsync(StorageLocation location, CancellationToken cancellationToken = default)
        {
            return await GetBlob(location).ExistsAsync(cancellationToken);
        }

        /// <summary>
        /// Missing container and missing blob are told apart so callers get BucketNotFound or
        /// LocationNotFound rather than a raw RequestFailedException.
        /// </summary>
        public async Task ReadObjectAsync(StorageLocation location, Stream stream, CancellationToken cancellationToken = default)
        {
            try
            {
               await GetBlob(location).DownloadToAsync(stream, cancellationToken);
            }
            catch (global::Azure.RequestFailedException ex) when (ex.ContainerNotFound())
            {
                throw StorageException.BucketNotFound(ex, location.Bucket);
            }
            catch (global::Azure.RequestFailedException ex) when (ex.BlobNotFound())
            {
                throw StorageException.LocationNotFound(ex, location);
            }
        }

        public async Task<Stream> GetObjectStreamAsync(StorageLocation location, CancellationToken cancellationToken = default)
        {
            try
            {
                var blob = GetBlob(location);
                // Opens a lazily read stream from offset 0 with default buffering and no
                // conditions. The caller owns and must dispose the returned stream.
                var stream = await blob.OpenReadAsync(0, null, null, cancellationToken).ConfigureAwait(false);
                return stream;
            }
            catch (global::Azure.RequestFailedException ex) when (ex.ContainerNotFound())
            {
                throw StorageException.BucketNotFound(ex, location.Bucket); 
            }
            catch (global::Azure.RequestFailedException ex) when (ex.BlobNotFound())
            {
                throw StorageException.LocationNotFound(ex, location);
            }
        }

        public Task WriteObjectAsync(StorageLocation location, Stream stream, CancellationToken cancellationToken = default)
        {
            return WriteObjectAsync(location, stream, null, cancellationToken);
        }

        public async Task WriteObjectAsync(StorageLocation location, Stream stream, string contentType, CancellationToken cancellationToken = default)
        {
            try
            {
                var options = new BlobUploadOptions();
                // Headers are only set for a non-empty content type; otherwise the service's
                // default content type applies.
                if (false == string.IsNullOrEmpty(contentType))
                {
                    options.HttpHeaders = new BlobHttpHeaders { ContentType = contentType };
                }

                await GetBlob(location).UploadAsync(stream, options, cancellationToken);
            }
            catch (global::Azure.RequestFailedException ex) when (ex.ContainerNotFound())
            {
                throw StorageException.BucketNotFound(ex, location.Bucket);
            }
        }

        public async Task CopyObjectAsync(StorageLocation oldLocation, StorageLocation newLocation, CancellationToken cancellationToken = default)
        {
            try
            {
                var oldCloudBlob = GetBlob(oldLocation);
                var newCloudBlob = GetBlob(newLocation);
                // Starts a server-side copy from the source blob's URI and returns once the
                // service accepts it, without waiting for the copy to finish. A missing container
                // is reported against the destination bucket.
                await newCloudBlob.StartCopyFromUriAsync(oldCloudBlob.Uri, cancellationToken: cancellationToken);
            }
            catch (global::Azure.RequestFailedException ex) when (ex.ContainerNotFound())
            {
                throw StorageException.BucketNotFound(ex, newLocation.Bucket);
            }
        }

        public async Task DeleteObjectAsync(StorageLocation location, CancellationToken cancellationToken = default)
        {
            await GetBlob(location).DeleteIfExistsAsync(cancellationToken: cancellationToken);
        }

        public async Task<StorageBlobProperties> GetObjectPropertiesAsync(StorageLocation location, CancellationToken cancellationToken = default)
        {
            var blob = GetBlob(location);
            // Existence is checked first so a missing blob yields Exists = false with the other
            // fields left unset instead of an exception.
            var sbp = new StorageBlobProperties { Exists = await blob.ExistsAsync(cancellationToken) };
            if (sbp.Exists)
            {
                var r = await blob.GetPropertiesAsync(cancellationToken: cancellationToken);
                sbp.ContentType = r?.Value.ContentType;
                sbp.Length = r?.Value.ContentLength;
                sbp.LastModified = r?.Value.LastModified.UtcDateTime;
                sbp.CreatedOn = r?.Value.CreatedOn.UtcDateTime;
            }

            return sbp;
        }

        public async Task<GetItemsResponse> GetItemsAsync(GetItemsRequest request, CancellationToken cancellationToken = default)
        {
            // The full blob path and the path with the system prefix removed are both needed. The
            // prefix form goes to the service, and the shorter form is what the filter is compiled
            // against.
            string path = request.Location.ToAzureLocation();
            BlobContainerClient container = GetContainer(request.Location.Bucket);

            var systemPath = path;
            if (request.SystemPrefixLength > 0)
            {
                // SystemPrefixLength counts characters of the Azure path. A length larger than the
                // path makes Remove throw.
                systemPath = path.Remove(0, request.SystemPrefixLength);
            }

            // The compile step returns a predicate applied to each listed name and an optional
            // fragment used to narrow the server-side prefix.
            var (filter, apiFilter) = GetItemsFilter.CompileFilterAtLocation(request.Filter, systemPath);

            // The listing prefix is the location path extended by the service-side filter
            // fragment, with backslashes turned into slashes. It must end in '/' so the
            // hierarchical listing returns that folder's children.
            path = path.ConcatSkipWhiteSpace(apiFilter?.Replace('\\', '/'), '/').EnsureEndsWith('/');
            
            var results = await ListBlobsHierarchicallyListingAsync(container, request, path, filter, cancellationToken); 
            // Paging is applied after listing. For example, Skip = 10 and Take = 5 makes the
            // listing stop at 15 collected items, of which the first 10 are dropped.
            return new GetItemsResponse { Items = results.Skip(request.Skip ?? 0).Take(request.Take ?? results.Count).ToList() };
        }

        public async Task CleanupLocationAsync(CleanupFilesRequest request, CancellationToken cancellationToken = default)
        {
            string path = request.Location.ToAzureLocation();
            BlobContainerClient container = GetContainer(request.Location.Bucket);

            // Deleting the whole container removes everything regardless of path; otherwise only
            // blobs under the location prefix are deleted one by one.
            if (request.DeleteContainer)
            {
                await container.DeleteIfExistsAsync(null, cancellationToken);
            }
            else
            {
                // Deletes run with the requested parallelism. The bounded capacity makes SendAsync
                // wait while the queue is full, so listing never runs far ahead of deletion.
                var deleteFile = new ActionBlock<BlobClient>(
                    async cloudBlob => await cloudBlob.DeleteAsync(cancellationToken: cancellationToken),
                    new ExecutionDataflowBlockOptions
                    {
                        MaxDegreeOfParallelism = request.MaxDegreeOfParallelism,
                        CancellationToken = cancellationToken,
                        BoundedCapacity = request.BoundedCapacity
                    });
                // Flat listing by prefix, so blobs in every nested folder under the location are
                // included.
                await foreach (var blob in container.GetBlobsAsync(BlobTraits.None, BlobStates.None, prefix: path, cancellationToken: cancellationToken))
                {
                    await deleteFile.SendAsync(container.GetBlobClient(blob.Name));
                    cancellationToken.ThrowIfCancellationRequested();
                }

                // Complete must come before awaiting Completion; otherwise Completion would never
                // finish. Awaiting it also rethrows any delete failure.
                deleteFile.Complete();
                await deleteFile.Completion;
            }
        }

         public async Task<StorageAccessInfo> GetDirectoryAccessInfoAsync(StorageLocation location, StorageAccessPolicy policy, CancellationToken cancellationToken = default)
        {
            // Directory-scoped signatures are only issued for hierarchical-namespace accounts
            // configured that way in the connection string. When the client was built from a
            // BlobServiceClient, _options is null and the setting counts as not enabled.
            if (_options?.IsHnsEnabled != true)
            {
                throw new InvalidOperationException($"Hierarchical namespaces is not enabled in the storage configuration. It needs to be specified in the connectionstring using parameter IsHnsEnabled.");
            }

            BlobContainerClient container = GetContainer(location.Bucket);
            // Makes sure the container exists so the signed link can be used immediately, for
            // example for uploads.
            await container.CreateIfNotExistsAsync(PublicAccessType.None, null, null, cancellationToken);

            var blob = container.GetBlobClient(location.ToAzureLocation());
            // The signature is a Data Lake directory SAS, appended to the blob URI's query after
            // any parameters already present.
            var sas = GenerateDirectoryScopedSas(location, policy);
            
            var uriBuilder = new UriBuilder(blob.Uri);
            var existingQuery = uriBuilder.Query.TrimStart('?');
            if (!string.IsNullOrEmpty(existingQuery))
                existingQuery += "&";
            
            uriBuilder.Query = existingQuery + sas;
            var uri = uriBuilder.Uri;

            StorageAccessInfo storageAccessInfo = new StorageAccessInfo
            {
                 Uri = uri.AbsoluteUri.Replace("%2F", "/").Replace("%2f", "/"),
                 Verb = policy.AccessPolicyMode.GetHttpVerb().ToString(),
            };

            if (policy.AccessPolicyMode == StorageAccessMode.Write || policy.AccessPolicyMode == StorageAccessMode.ReadWrite)
            {
                // Writes through the URL are plain HTTP PUTs, and Blob Storage requires the blob
                // type header on such uploads.
                storageAccessInfo.Headers["x-ms-blob-type"] = "BlockBlob";
            }

            return storageAccessInfo;
        }

        public async Task<StorageAccessInfo> GetObjectAccessInfoAsync(StorageLocation location, StorageAccessPolicy policy, CancellationToken cancellationToken = default)
        {
            BlobContainerClient container = GetContainer(location.Bucket);
            await container.CreateIfNotExistsAsync(PublicAccessType.None, null, null, cancellationToken);

            // A location without a key (the bucket or a folder in it) is signed for its container:
            // the copy jobs list and write blobs through that link.
            var forContainer = string.IsNullOrEmpty(location.Key);
            var blob = forContainer ? null : container.GetBlobClient(location.ToAzureLocation());
            Uri sasUri;

            // Clients without a shared key, such as identity-based ones, cannot sign with the
            // account key. They sign instead with a user delegation key fetched for the same start
            // and expiry window as the builder.
            if (!_azureClient.CanGenerateAccountSasUri)
            {
                var builder = policy.ToBlobSasBuilder(location);
                Response<UserDelegationKey> userDelegationKey = await _azureClient.GetUserDelegationKeyAsync(builder.StartsOn, builder.ExpiresOn, cancellationToken);
                var sasQueryParameters = builder.ToSasQueryParameters(userDelegationKey, _azureClient.AccountName);
                
                // The signed query is attached to the container URI when no key is given,
                // otherwise to the blob URI.
                var uriBuilder = new BlobUriBuilder(forContainer ? container.Uri : blob.Uri)
                {
                    Sas = sasQueryParameters
                };
                sasUri = uriBuilder.ToUri();
            }
            else
            {
                // Key-based clients sign locally with the same builder, scoped to the container or
                // the blob.
                sasUri = forContainer ? container.GenerateSasUri(policy.ToBlobSasBuilder(location)) : blob.GenerateSasUri(policy.ToBlobSasBuilder(location));
            }

            StorageAccessInfo storageAccessInfo = new StorageAccessInfo
            {
                 Uri = sasUri.AbsoluteUri.Replace("%2F", "/").Replace("%2f", "/"),
                 Verb = policy.AccessPolicyMode.GetHttpVerb().ToString(),
            };

            if (policy.AccessPolicyMode == StorageAccessMode.Write || policy.AccessPolicyMode == StorageAccessMode.ReadWrite)
            {
                storageAccessInfo.Headers["x-ms-blob-type"] = "BlockBlob";
            }

            return storageAccessInfo;
        }

        /// <summary>
        /// Collects results into one shared list that the recursive walk appends to.
        /// </summary>
        private async Task<IList<BlobItem>> ListBlobsHierarchicallyListingAsync(BlobContainerClient container, GetItemsRequest request, string prefix, Func<string, bool> filter, CancellationToken cancellationToken = default)
        {
            List<BlobItem> items = new List<BlobItem>();
            await ListBlobsHierarchicallyUtilAsync(container, request, prefix, filter, items, cancellationToken);
            return items;
        }

        /// <summary>
        /// Walks one hierarchy level per call, using '/' as delimiter so sub-folders come back as
        /// prefixes and are descended into only when Recursive is set.
        /// </summary>
        private async Task ListBlobsHierarchicallyUtilAsync(BlobContainerClient container, GetItemsRequest request, string prefix, Func<string, bool> filter, IList<BlobItem> results, CancellationToken cancellationToken = default)
        {           
            await foreach (var blob in container.GetBlobsByHierarchyAsync(BlobTraits.None, BlobStates.None, prefix: prefix, delimiter: "/", cancellationToken: default))
            {
                // Cancellation is checked once per listed entry.
                cancellationToken.ThrowIfCancellationRequested();

                // Stops once enough items exist for Skip plus Take. A return inside a nested call
                // ends only that level, and each outer level makes the same check on its next
                // entry.
                if (request.Take != null && results.Count >= request.Take + (request.Skip ?? 0))
                    return;

                if (blob.IsPrefix)
                {
                    if (request.GetDirs)
                    {
                        var item = new BlobItem { FullName = ServerFilePath(blob.Prefix, request), ItemType = BlobItemType.Directory };

                        // The filter only decides whether the directory is returned; a recursive
                        // walk still descends into a rejected directory.
                        if (filter(item.FullName))
                        {
                            results.Add(item);
                        }
                    }

                    if (request.Recursive)
                    {
                        // Recursion is depth-first, so a folder's contents follow it directly in
                        // the results.
                        await ListBlobsHierarchicallyUtilAsync(container, request, blob.Prefix, filter, results, cancellationToken);
                    }
                }
                else
                {
                    if (request.GetFiles)
                    {
                        var item = new BlobItem { FullName = ServerFilePath(blob.Blob.Name, request), ItemType = BlobItemType.File };

                        if (filter(item.FullName))
                        {
                            results.Add(item);
                        }
                    }
                }

            }
        }

        private BlobContainerClient GetContainer(StorageBucket bucket)
        {
            return _azureClient.GetBlobContainerClient(bucket.ToAzureBucket());
        }

        private BlobClient GetBlob(StorageLocation location)
        {
            return GetContainer(location.Bucket).GetBlobClient(location.ToAzureLocation());
        }

        /// <summary>
        /// Signs with the account name and key from the connection string, so it fails when the
        /// client was created from a BlobServiceClient or the key is absent.
        /// </summary>
        public string GenerateDirectoryScopedSas(StorageLocation location, StorageAccessPolicy policy)
        {
            var accountName = _options?.AccountName;
            var accountKey = _options?.AccountKey;

            if (string.IsNullOrEmpty(accountName))
            {
                throw new InvalidOperationException("AccountName is required in order to generate directory sas.");
            }

            if (string.IsNullOrEmpty(accountKey))
            {
                throw new InvalidOperationException("AccountKey is required in order to generate directory sas.");
            }

            var credential = new StorageSharedKeyCredential(accountName, accountKey);
            var startsOn = policy.SharedAccessStartTime ?? DateTimeOffset.UtcNow;
            // With no times given, the signature starts now and expires 20 minutes after the
            // start.
            var expiresOn = policy.SharedAccessExpiryTime ?? startsOn.AddMinutes(20);
            var permissions = policy.AccessPolicyMode.ToDataLakeSasPermission();
            // The directory path uses forward slashes with no trailing slash; for example
            // "data\run/" becomes "data/run".
            var path = location.ToAzureLocation().Replace("\\", "/").TrimEnd('/');

            var sasBuilder = new DataLakeSasBuilder(permissions, expiresOn)
            {
                StartsOn = startsOn,
                FileSystemName = location.Bucket.ToAzureBucket(),
                Path = path,
                IsDirectory = true
            };

            var sasQueryParameters = sasBuilder.ToSasQueryParameters(credential);
            // Returns only the query string, without a leading '?', ready to be appended to a URI.
            return sasQueryParameters.ToString();
        }

        private static string ServerFilePath(string storageName, GetItemsRequest request)
        {
            // Turns a blob name into a local-style path relative to the system prefix. For
            // example, on Windows with prefix length 4, "sys/a/b/" becomes "sys\a\b\", then
            // "a\b\", then "a\b".
            return storageName.Replace('/', Path.DirectorySeparatorChar).Remove(0, request.SystemPrefixLength).Trim(Path.DirectorySeparatorChar);
        }
    }
}
