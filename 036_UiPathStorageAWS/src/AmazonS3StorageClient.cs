/*
 * Adapts Amazon S3 to the generic storage client and offload contracts: bucket and object reads
 * and writes, listing, bulk cleanup and presigned links. The constructor builds one S3 client from
 * the options and, when both ServiceUrl and ExternalServiceUrl are set, a second, lazily created
 * client that only signs links. Writes branch on whether the source stream can seek: seekable
 * streams go up in one PutObject, and other streams are read in pooled buffers and sent as a
 * multipart upload. Listing walks delimiter-separated prefixes depth-first, merging directories
 * and files in key order and applying filter, skip and take. Cleanup pushes listed objects through
 * a dataflow batch block into parallel batched deletes before optionally removing the bucket.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Amazon;
using Amazon.Runtime;
using Amazon.Runtime.SharedInterfaces;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Util;
using UiPath.Storage.Client;
using UiPath.Storage.Client.Query;

namespace UiPath.Storage.AWS
{
    public sealed class AmazonS3StorageClient : IStorageClient, IStorageOffload, IDisposable
    {
        /// <summary>
        /// S3 requires every multipart part except the last to be at least 5 MB, so this is both
        /// the smallest part sent and the size below which a single PutObject is used instead.
        /// </summary>
        private const int MinPartLength = 5 * 1024 * 1024; // 5MB

        /// <summary>
        /// One shared pool for all instances, sized to hand out buffers of MinPartLength; a rented
        /// array may be longer than requested, and the reader fills the whole array, so parts can
        /// exceed 5 MB.
        /// </summary>
        private static readonly ArrayPool<byte> MultipartUploadBufferPool = ArrayPool<byte>.Create(MinPartLength + 1, 50);

        private readonly IAmazonS3 _amazonClient;
        /// <summary>
        /// Stays null unless ServiceUrl and ExternalServiceUrl are both set; when present it is
        /// used only for presigning links, so the internal endpoint never appears in them.
        /// </summary>
        private readonly Lazy<IAmazonS3> _presignedUrlClient;
        private readonly AmazonS3StorageClientOptions _options;

        /// <summary>
        /// Parse throws ArgumentException for a missing endpoint or an unsupported signature
        /// version before any client is built.
        /// </summary>
        public AmazonS3StorageClient(string connectionString)
            : this(AmazonS3StorageClientOptions.Parse(connectionString))
        {
        }

        public AmazonS3StorageClient(AmazonS3StorageClientOptions options)
        {
            // With default credentials the SDK's fallback chain supplies them and the key fields
            // are ignored; otherwise the access key and secret key are used as given.
            var credentials = options.UseDefaultCredentials
                ? FallbackCredentialsFactory.GetCredentials()
                : new BasicAWSCredentials(options.AccessKey, options.SecretKey);

            var configuration = new AmazonS3Config
            {
                UseHttp = options.UseHttp,
                ForcePathStyle = options.ForcePathStyle
            };

            // An empty value leaves the SDK's default signature version in place.
            if (!string.IsNullOrEmpty(options.SignatureVersion))
            {
                configuration.SignatureVersion = options.SignatureVersion;
            }

            if (!string.IsNullOrEmpty(options.SignatureMethod))
            {
                // Matching ignores case, and a bad value fails construction with a message listing
                // every accepted algorithm name.
                if (!Enum.TryParse<SigningAlgorithm>(options.SignatureMethod, true, out var signatureMethod))
                {
                    throw new ArgumentException($"Parse error: The value of '{nameof(options.SignatureMethod)}' must be one of '{string.Join("','", Enum.GetNames(typeof(SigningAlgorithm)))}'.");
                }

                configuration.SignatureMethod = signatureMethod;
            }

            // A region is used only when no ServiceUrl is given; with a ServiceUrl the region
            // value is ignored.
            if (string.IsNullOrEmpty(options.ServiceUrl))
            {
                configuration.RegionEndpoint = RegionEndpoint.GetBySystemName(options.EndpointRegion);
            }
            else
            {
                configuration.ServiceURL = options.ServiceUrl;

                if (!string.IsNullOrEmpty(options.ExternalServiceUrl))
                {
                    // The second client copies path style and signing settings from the main
                    // configuration, so links are signed the same way as direct calls but against
                    // the external URL and its own HTTP flag.
                    _presignedUrlClient = new Lazy<IAmazonS3>(() =>
                    {
                        var presignedConfig = new AmazonS3Config
                        {
                            UseHttp = options.ExternalUseHttp,
                            ServiceURL = options.ExternalServiceUrl,
                            ForcePathStyle = configuration.ForcePathStyle,
                            SignatureVersion = configuration.SignatureVersion,
                            SignatureMethod = configuration.SignatureMethod
                        };

                        return new AmazonS3Client(credentials, presignedConfig);
                    });
                }
            }

            _options = options;
            _amazonClient = new AmazonS3Client(credentials, configuration);
        }

        /// <summary>
        /// Probes connectivity and credentials by listing buckets; any failure, whatever its type,
        /// is rethrown wrapped as an invalid-client storage exception.
        /// </summary>
        public async Task TestAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                await _amazonClient.ListBucketsAsync(cancellationToken);
            }
            catch (Exception ex)
            {
                throw StorageException.InvalidClient(ex);
            }
        }

        public async Task<IEnumerable<StorageBucket>> ListBucketsAsync(CancellationToken cancellationToken = default)
        {
            var listBucketsResponse = await _amazonClient.ListBucketsAsync(cancellationToken);

            // The projection is deferred, so bucket objects are built each time the result is
            // enumerated.
            return listBucketsResponse.Buckets.Select(x => new StorageBucket { Name = x.BucketName });
        }

        public async Task<bool> BucketExistsAsync(StorageBucket bucket, CancellationToken cancellationToken = default)
        {
            try
            {
                return await AmazonS3Util.DoesS3BucketExistV2Async(_amazonClient, bucket.ToAmazonBucket());
            }
            catch (AmazonS3Exception e)
            {
                // A Forbidden error is taken as proof the bucket exists under another owner or
                // policy, so it reports true rather than failing.
                if (e.ErrorCode == "Forbidden")
                {
                    // Forbidden means that it exists but we don't have access to it
                    return true;
                }

                throw;
            }
        }

        /// <summary>
        /// Steps run in order: ensure the bucket, then optional CORS, then optional public access
        /// block. A BucketAlreadyOwned error ends the call silently, so any steps after the one
        /// that threw are not applied in that call.
        /// </summary>
        public async Task CreateBucketAsync(StorageBucket bucket, CancellationToken cancellationToken = default)
        {
            try
            {
                await _amazonClient.EnsureBucketExistsAsync(bucket.ToAmazonBucket());

                if (!string.IsNullOrEmpty(_options.AutoconfigureCorsUrl))
                {
                    await _amazonClient.PutCORSConfigurationAsync(new PutCORSConfigurationRequest
                    {
                        BucketName = bucket.ToAmazonBucket(),
                        Configuration = new CORSConfiguration
                        {
                            Rules = new List<CORSRule>
                            {
                                new CORSRule
                                {
                                    // One rule: the configured origin, any request header, four
                                    // methods, and browsers may cache the preflight answer for
                                    // 3600 seconds.
                                    AllowedOrigins = new List<string>
                                    {
                                        _options.AutoconfigureCorsUrl
                                    },
                                    AllowedHeaders = new List<string>
                                    {
                                        "*"
                                    },
                                    AllowedMethods = new List<string>
                                    {
                                        "GET",
                                        "PUT",
                                        "POST",
                                        "DELETE",
                                    },
                                    MaxAgeSeconds = 3600
                                }
                            }
                        }
                    }, cancellationToken);
                }

                if (_options.BlockPublicAccess)
                {
                    // All four S3 public access settings are switched on together, blocking both
                    // ACL-based and policy-based public access.
                    await _amazonClient.PutPublicAccessBlockAsync(new PutPublicAccessBlockRequest
                    {
                        BucketName = bucket.ToAmazonBucket(),
                        PublicAccessBlockConfiguration = new PublicAccessBlockConfiguration
                        {
                            BlockPublicAcls = true,
                            IgnorePublicAcls = true,
                            BlockPublicPolicy = true,
                            RestrictPublicBuckets = true
                        }
                    }, cancellationToken);
                }
            }
            catch (AmazonS3Exception e) when (e.InvalidBucketName())
            {
                throw StorageException.InvalidResourceName(e, bucket);
            }
            catch (AmazonS3Exception e) when (e.BucketAlreadyOwned())
            {
                // do nothing
            }
        }

        /// <summary>
        /// A missing bucket counts as already deleted, so repeated calls do not fail; S3 refuses to
        /// delete a bucket that still holds objects.
        /// </summary>
        public async Task DeleteBucketAsync(StorageBucket bucket, CancellationToken cancellationToken = default)
        {
            try
            {
                await _amazonClient.DeleteBucketAsync(bucket.ToAmazonBucket(), cancellationToken);
            }
            catch (AmazonS3Exception e) when (e.NoSuchBucket())
            {
                // do nothing
            }
        }

        /// <summary>
        /// Any S3 error, including access denied, is reported as false rather than thrown.
        /// </summary>
        public async Task<bool> ObjectExistsAsync(StorageLocation location, CancellationToken cancellationToken = default)
        {
            try
            {
                await _amazonClient.GetObjectMetadataAsync(location.Bucket.ToAmazonBucket(), location.ToAmazonLocation(), cancellationToken);

                return true;
            }
            catch (AmazonS3Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The caller keeps ownership of the destination; the S3 response stream is disposed even
        /// when the copy fails or is cancelled.
        /// </summary>
        public async Task ReadObjectAsync(StorageLocation location, Stream destinationStream, CancellationToken cancellationToken = default)
        {
            var objectStream = await GetObjectStreamAsync(location, cancellationToken);

            try
            {
                await objectStream.CopyToAsync(destinationStream, StorageClientDefaults.BufferSize, cancellationToken);
            }
            finally
            {
                objectStream?.Dispose();
            }
        }

        public async Task<Stream> GetObjectStreamAsync(StorageLocation location, CancellationToken cancellationToken = default)
        {
            try
            {
                // Missing bucket and missing key are mapped to distinct storage exceptions; other
                // S3 errors pass through unchanged.
                return await _amazonClient.GetObjectStreamAsync(location.Bucket.ToAmazonBucket(), location.ToAmazonLocation(), null, cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (AmazonS3Exception e) when (e.NoSuchBucket())
            {
                throw StorageException.BucketNotFound(e, location.Bucket);
            }
            catch (AmazonS3Exception e) when (e.NoSuchKey())
            {
                throw StorageException.LocationNotFound(e, location);
            }
        }

        public Task WriteObjectAsync(StorageLocation location, Stream sourceStream, CancellationToken cancellationToken = default)
        {
            // A null content type means none is set on a single PutObject.
            return WriteObjectAsync(location, sourceStream, null, cancellationToken);
        }

        public async Task WriteObjectAsync(StorageLocation location, Stream sourceStream, string contentType, CancellationToken cancellationToken = default)
        {
            try
            {
                string bucket = location.Bucket.ToAmazonBucket();
                string key = location.ToAmazonLocation();
                
                // A stream that cannot seek has no known length for a single PutObject, so it goes
                // through the buffered multipart path.
                await (sourceStream.CanSeek ? 
                      WriteSeekableStreamAsync(bucket, key, contentType, sourceStream, cancellationToken) : 
                      WriteNonSeekableStreamAsync(bucket, key, contentType, sourceStream, cancellationToken));
            }
            catch (AmazonS3Exception e) when (e.NoSuchBucket())
            {
                throw StorageException.BucketNotFound(e, location.Bucket);
            }
        }

        public async Task CopyObjectAsync(StorageLocation oldLocation, StorageLocation newLocation, CancellationToken cancellationToken = default)
        {
            try
            {
                // A NoSuchBucket error is reported against the destination bucket, whichever
                // bucket was actually missing.
                await _amazonClient.CopyObjectAsync(oldLocation.Bucket.ToAmazonBucket(), oldLocation.ToAmazonLocation(), newLocation.Bucket.ToAmazonBucket(), newLocation.ToAmazonLocation(), cancellationToken);
            }
            catch (AmazonS3Exception e) when (e.NoSuchBucket())
            {
                throw StorageException.BucketNotFound(e, newLocation.Bucket);
            }
        }

        public async Task DeleteObjectAsync(StorageLocation location, CancellationToken cancellationToken = default)
        {
            try
            {
                // Missing bucket or key are ignored, so deleting an absent object succeeds.
                await _amazonClient.DeleteObjectAsync(location.Bucket.ToAmazonBucket(), location.ToAmazonLocation(), cancellationToken);
            }
            catch (AmazonS3Exception e) when (e.NoSuchBucket() || e.NoSuchKey())
            {
                // do nothing
            }
        }

        public void Dispose()
        {
            _amazonClient.Dispose();
        }

        public async Task<StorageBlobProperties> GetObjectPropertiesAsync(StorageLocation location, CancellationToken cancellationToken = default)
        {
            try
            {
                var properties = await _amazonClient.GetObjectMetadataAsync(location.Bucket.ToAmazonBucket(), location.ToAmazonLocation(), cancellationToken);
                // S3 object metadata carries no separate creation time here, so CreatedOn is
                // filled from LastModified.
                return new StorageBlobProperties
                {
                    Exists = true,
                    Length = properties.Headers.ContentLength,
                    ContentType = properties.Headers.ContentType,
                    LastModified = properties.LastModified,
                    CreatedOn = properties.LastModified,
                };
            }
            catch (AmazonS3Exception)
            {
                // Any S3 error, not just a missing object, produces a result with Exists false and
                // no other fields set.
                return new StorageBlobProperties { Exists = false };
            }
        }

        public async Task<GetItemsResponse> GetItemsAsync(GetItemsRequest request, CancellationToken cancellationToken = default)
        {
            int count = 0;
            var items = new List<BlobItem>();
            var prefix = request.Location.ToAmazonLocation();
            var locationPath = prefix;

            if (request.SystemPrefixLength > 0)
            {
                // The first SystemPrefixLength characters are hidden from the filter, which sees
                // paths relative to that prefix; the full prefix is still used for the S3 query.
                locationPath = prefix.Remove(0, request.SystemPrefixLength);
            }
            var (predicate, searchPrefix) = GetItemsFilter.CompileFilterAtLocation(request.Filter, locationPath);

            // Backslashes in the filter's search prefix become '/', and the trailing '/' makes the
            // delimiter listing return the children of that folder rather than siblings sharing
            // the name start.
            prefix = prefix.ConcatSkipWhiteSpace(searchPrefix?.Replace('\\', '/'), '/').EnsureEndsWith('/');

            // Returns false to stop the whole walk once Take is satisfied. Items of an unwanted
            // type or rejected by the predicate return true without being counted, so they do not
            // affect skip or take.
            bool AddItem(string key, BlobItemType type)
            {
                if (type == BlobItemType.File && !request.GetFiles ||
                    type == BlobItemType.Directory && !request.GetDirs)
                {
                    return true;
                }

                // Reported names use the OS separator, lose the system prefix and have no leading
                // or trailing separator, and the predicate sees that same form.
                key = key.Replace('/', Path.DirectorySeparatorChar)
                    .Remove(0, request.SystemPrefixLength)
                    .Trim(Path.DirectorySeparatorChar);
                
                if (!predicate(key))
                {
                    return true;
                }

                // Only matching items are counted. With Skip 2 and Take 3, matches 0 and 1 are
                // dropped, 2 to 4 are added, and after the fifth match count is 5, 5 < 2 + 3 is
                // false, and the walk stops.
                if (count >= (request.Skip ?? 0))
                {
                    items.Add(new BlobItem { FullName = key, ItemType = type });
                }
                count++;

                return !request.Take.HasValue || (count < (request.Skip ?? 0) + request.Take.Value);
            }

            // Lists one level per request page and follows continuation tokens until S3 returns
            // none; a false result from a nested call unwinds every level immediately.
            async Task<bool> GetChildren(string prefix)
            {
                var listRequest = new ListObjectsV2Request
                {
                    Delimiter = "/",
                    Prefix = prefix,
                    BucketName = request.Location.Bucket.ToAmazonBucket()
                };

                do
                {
                    var response = await _amazonClient.ListObjectsV2Async(listRequest, cancellationToken);

                    listRequest.ContinuationToken = response.NextContinuationToken;

                    // Within a page, prefixes and objects come back as two sorted lists; walking
                    // both like a merge emits them in one combined key order.
                    var dirsEnum = response.CommonPrefixes.GetEnumerator();
                    var filesEnum = response.S3Objects.GetEnumerator();
                    var hasDir = dirsEnum.MoveNext();
                    var hasFile = filesEnum.MoveNext();
                    while (hasDir || hasFile)
                    {
                        bool nextIsDir = false;
                        if (hasDir && !hasFile)
                        {
                            nextIsDir = true;
                        }
                        else if (!(!hasDir && hasFile) &&
                                 string.Compare(dirsEnum.Current, filesEnum.Current.Key, StringComparison.OrdinalIgnoreCase) < 0)
                        {
                            nextIsDir = true;
                        }

                        if (nextIsDir)
                        {
                            // Common prefixes end in the delimiter, which is trimmed so a
                            // directory is reported like a path.
                            if (!AddItem(dirsEnum.Current.TrimEnd('/'), BlobItemType.Directory))
                            {
                                return false;
                            }

                            // Recursion happens before advancing, so a directory's contents are
                            // emitted directly after its own entry (depth-first) and count towards
                            // skip and take in that order.
                            if (request.Recursive)
                            {
                                if (!await GetChildren(dirsEnum.Current))
                                {
                                    return false;
                                }
                            }

                            hasDir = dirsEnum.MoveNext();
                        }
                        else
                        {
                            if (!AddItem(filesEnum.Current.Key, BlobItemType.File))
                            {
                                return false;
                            }
                            hasFile = filesEnum.MoveNext();
                        }

                        cancellationToken.ThrowIfCancellationRequested();
                    }
                } while (listRequest.ContinuationToken != null);

                return true;
            }

            // The stop flag is not needed here; an early stop just leaves the items gathered so
            // far.
            await GetChildren(prefix);

            return new GetItemsResponse { Items = items };
        }

        public async Task CleanupLocationAsync(CleanupFilesRequest request, CancellationToken cancellationToken = default)
        {
            var locationPath = request.Location.ToAmazonLocation();

            // Objects are grouped into arrays of BatchSize; a final smaller group is released when
            // the block is completed.
            var batchFiles = new BatchBlock<S3Object>(request.BatchSize, new GroupingDataflowBlockOptions
            {
                CancellationToken = cancellationToken
            });

            // Batches are deleted with up to MaxDegreeOfParallelism concurrent calls in any order;
            // BoundedCapacity caps how many batches the delete block holds at once.
            var deleteBatch = new ActionBlock<S3Object[]>(DeleteBatchAsync, new ExecutionDataflowBlockOptions
            {
                MaxDegreeOfParallelism = request.MaxDegreeOfParallelism,
                BoundedCapacity = request.BoundedCapacity,
                CancellationToken = cancellationToken,
                EnsureOrdered = false,
            });

            // Propagation lets completing the batch block flush its last partial batch and then
            // complete the delete block, so awaiting its Completion waits for every delete and
            // surfaces their failures.
            batchFiles.LinkTo(deleteBatch, new DataflowLinkOptions { PropagateCompletion = true });

            await GetAllFilesAsync(locationPath);

            batchFiles.Complete();
            await deleteBatch.Completion;

            // The bucket is removed only after all object deletes have finished, because S3 will
            // not delete a non-empty bucket.
            if (request.DeleteContainer)
            {
                await DeleteBucketAsync(request.Location.Bucket, cancellationToken);
            }

            // Deletes by key only, with no version id. S3 accepts at most 1000 keys per
            // DeleteObjects request, so a larger BatchSize is rejected by the service.
            async Task DeleteBatchAsync(S3Object[] batch)
            {
                await _amazonClient.DeleteObjectsAsync(new DeleteObjectsRequest
                {
                    BucketName = request.Location.Bucket.ToAmazonBucket(),
                    Objects = batch.Select(s3 => new KeyVersion { Key = s3.Key }).ToList()
                }, cancellationToken);
            }

            // Each page's objects are queued before descending into that page's subfolders, and
            // pages are followed until S3 returns no continuation token.
            async Task GetAllFilesAsync(string dir)
            {
                var listRequest = new ListObjectsV2Request
                {
                    Delimiter = "/",
                    Prefix = dir,
                    BucketName = request.Location.Bucket.ToAmazonBucket()
                };

                do
                {
                    var response = await _amazonClient.ListObjectsV2Async(listRequest, cancellationToken);
                    listRequest.ContinuationToken = response.NextContinuationToken;
                    foreach (var s3Object in response.S3Objects)
                    {
                        await batchFiles.SendAsync(s3Object);
                    }

                    foreach (string childDir in response.CommonPrefixes)
                    {
                        await GetAllFilesAsync(childDir);
                    }

                    cancellationToken.ThrowIfCancellationRequested();
                } while (listRequest.ContinuationToken != null);
            }
        }

        /// <summary>
        /// Not async, so the exception is thrown at the call site instead of inside a returned
        /// task.
        /// </summary>
        public Task<StorageAccessInfo> GetDirectoryAccessInfoAsync(StorageLocation location, StorageAccessPolicy policy, CancellationToken cancellationToken = default)
        {
            throw new InvalidOperationException("AmazonS3StorageClient does not support directory permissions.");
        }

        public Task<StorageAccessInfo> GetObjectAccessInfoAsync(StorageLocation location, StorageAccessPolicy policy, CancellationToken cancellationToken = default)
        {
            // The link takes the scheme of the endpoint that signs it; UseHttp counts for a region
            // endpoint only.
            var serviceUrl = _presignedUrlClient != null ? _options.ExternalServiceUrl : _options.ServiceUrl;
            var useHttp = string.IsNullOrEmpty(serviceUrl) ? _options.UseHttp : serviceUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase);
            // SharedAccessExpiryTime must be set; reading Value on an empty expiry throws before
            // any signing.
            var request = new GetPreSignedUrlRequest
            {
                BucketName = location.Bucket.ToAmazonBucket(),
                Key = location.ToAmazonLocation(),
                Expires = policy.SharedAccessExpiryTime.Value.UtcDateTime,
                Verb = policy.AccessPolicyMode.GetHttpVerb(),
                Protocol = useHttp ? Protocol.HTTP : Protocol.HTTPS,
                ContentType = policy.ContentType
            };

            var client = _presignedUrlClient != null ? _presignedUrlClient.Value : _amazonClient;

            // Presigning is computed locally from credentials and configuration, with no request
            // to S3, which is why the result is wrapped in a completed task.
            var result = client.GetPreSignedURL(request);

            return Task.FromResult(new StorageAccessInfo
            {
                Uri = result,
                Verb = request.Verb.ToString()
            });
        }

        private async Task WriteSeekableStreamAsync(string bucket, string key, string contentType, Stream sourceStream, CancellationToken cancellationToken)
        {
            // AutoCloseStream false leaves the stream open for its owner: the caller's stream, or
            // the in-memory part stream that the multipart path disposes itself.
            var request = new PutObjectRequest
            {
                InputStream = sourceStream,
                Key = key,
                BucketName = bucket,
                AutoCloseStream = false
            };

            if (!string.IsNullOrEmpty(contentType))
            {
                request.ContentType = contentType;
            }
            await _amazonClient.PutObjectAsync(request, cancellationToken);
        }

		/// <summary>
		/// Reads the source in full buffers. If the first read falls short of 5 MB, the data goes
		/// up as one PutObject and no multipart upload is started; an empty stream therefore
		/// becomes an empty object. Otherwise a multipart upload is started and each buffer becomes
		/// one part; with a 5 MB buffer, a 12 MB stream gives parts of 5, 5 and 2 MB, and the
		/// following zero-byte read ends the loop.
		/// </summary>
		private async Task WriteNonSeekableStreamAsync(string bucket, string key, string contentType, Stream sourceStream, CancellationToken cancellationToken)
		{
            byte[] buffer = null;
            InitiateMultipartUploadResponse initResp = null;
            CompleteMultipartUploadRequest completeRequest = null;

            try
            {
                var partNumber = 1;
                buffer = MultipartUploadBufferPool.Rent(MinPartLength);

                // Leaving the loop on cancellation leads to the throw below, which sends control
                // through the abort path.
                while (!cancellationToken.IsCancellationRequested)
                {
                    int bytesRead = await ReadUntilBufferIsFullOrEndOfStreamAsync(sourceStream, buffer, cancellationToken);

                    if (bytesRead == 0 && initResp != null)
                    {
                        break;
                    }

                    // The part stream wraps the rented buffer without copying, so each part must
                    // finish uploading before the next read overwrites the buffer; awaiting each
                    // upload in turn guarantees this.
                    using (var partStream = new MemoryStream(buffer, 0, bytesRead, writable: false))
                    {
                        if (initResp == null)
                        {
                            if (bytesRead < MinPartLength)
                            {
                                await WriteSeekableStreamAsync(bucket, key, contentType, partStream, cancellationToken);
                                return;
                            }

                            var initRequest = new InitiateMultipartUploadRequest { BucketName = bucket, Key = key, ContentType = contentType };
                            initResp = await _amazonClient.InitiateMultipartUploadAsync(initRequest, cancellationToken);
                            completeRequest = new CompleteMultipartUploadRequest
                            {
                                BucketName = bucket,
                                Key = key,
                                UploadId = initResp.UploadId,
                                PartETags = new List<PartETag>()
                            };
                        }

                        // Part numbers start at 1, as S3 requires, and rise by one per part.
                        var uploadResponse = await _amazonClient.UploadPartAsync(new UploadPartRequest
                        {
                            BucketName = bucket,
                            Key = key,
                            UploadId = initResp.UploadId,
                            PartSize = bytesRead,
                            PartNumber = partNumber++,
                            InputStream = partStream
                        }, cancellationToken);
                        // ETags are collected in part order; completion needs every part's number
                        // and ETag.
                        completeRequest.PartETags.Add(new PartETag(uploadResponse.PartNumber, uploadResponse.ETag));
                    }
                }

                cancellationToken.ThrowIfCancellationRequested();
                await _amazonClient.CompleteMultipartUploadAsync(completeRequest, cancellationToken);
            }
            catch (Exception)
            {
                if (initResp != null)
                {
                    // Aborting discards parts already stored under this upload id; it is called
                    // without the token, so it still runs after cancellation.
                    await _amazonClient.AbortMultipartUploadAsync(bucket, key, initResp.UploadId);
                }

                throw;
            }
            finally
            {
                // The buffer goes back to the pool on every exit, including the early single-put
                // return.
                if (buffer != null)
                {
                    MultipartUploadBufferPool.Return(buffer);
                }
            }
		}

		/// <summary>
		/// ReadAsync may return fewer bytes than asked, so reading repeats until the buffer is full
		/// or the stream ends; a count below the buffer length therefore means end of stream.
		/// </summary>
		private async Task<int> ReadUntilBufferIsFullOrEndOfStreamAsync(Stream stream, byte[] buffer, CancellationToken cancellationToken)
		{
			var totalBytesRead = 0;
			while (totalBytesRead < buffer.Length)
			{
				var bytesRead = await stream.ReadAsync(buffer, totalBytesRead, buffer.Length - totalBytesRead, cancellationToken);
				if (bytesRead == 0)
				{
					return totalBytesRead;
				}
				totalBytesRead += bytesRead;
			}

			return totalBytesRead;
		}
	}
}
