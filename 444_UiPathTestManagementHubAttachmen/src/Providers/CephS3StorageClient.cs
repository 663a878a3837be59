/*
 * Adapts an IAmazonS3 client to the IStorageClient interface for an S3-compatible store. Each
 * operation turns a StorageBucket or StorageLocation into a lowercase bucket name and a
 * slash-joined key through the extension methods, then calls the SDK. Selected S3 error codes
 * become StorageException, and they are swallowed where a missing object is an expected answer.
 * Writes copy the whole input stream into memory before uploading. The extension class also parses
 * a semicolon-separated connection string into a configuration object.
 */
using Amazon.S3;
using Amazon.S3.Model;
using System.Globalization;
using UiPath.Storage.Client;
using UiPath.Storage.Client.Query;

namespace UiPath.TestManagementHub.Attachment.Providers;

public sealed class CephS3StorageClient : IStorageClient
{
    /// <summary>
    /// The injected client is owned by this object: Dispose disposes it too.
    /// </summary>
    private IAmazonS3 _amazonClient { get; set; }
    public CephS3StorageClient(IAmazonS3 amazonClient)
    {
        _amazonClient = amazonClient;
    }

    public async Task<bool> BucketExistsAsync(StorageBucket bucket, CancellationToken cancellationToken = default)
    {
        // The bucket name is lowercased first, so "Attachments" and "attachments" check the same
        // bucket.
        return await _amazonClient.DoesS3BucketExistAsync(bucket.ToS3Bucket());
    }
    public async Task CreateBucketAsync(StorageBucket bucket, CancellationToken cancellationToken = default)
    {
        try
        {
            // Only BucketAlreadyOwnedByYou and InvalidBucketName are turned into StorageException;
            // any other S3 error propagates unchanged.
            await _amazonClient.PutBucketAsync(bucket.ToS3Bucket());
        }
        catch (AmazonS3Exception e) when (e.BucketAlreadyOwned())
        {
            throw new StorageException($"Bucket {bucket.Name} is already owned.", e);
        }
        catch (AmazonS3Exception e) when (e.InvalidBucketName())
        {
            throw StorageException.InvalidResourceName(e, bucket);
        }
    }
    public async Task<bool> ObjectExistsAsync(StorageLocation location, CancellationToken cancellationToken = default)
    {
        try
        {
            // Only metadata is requested, so the object body is not downloaded. Any
            // AmazonS3Exception, not just a missing key, yields false.
            await _amazonClient.GetObjectMetadataAsync(location.Bucket.ToS3Bucket(), location.ToS3Location(), cancellationToken);
            return true;
        }
        catch (AmazonS3Exception)
        {
            return false;
        }
    }

    public async Task<Stream> GetObjectStreamAsync(StorageLocation location, CancellationToken cancellationToken = default)
    {
        try
        {
            // Missing bucket and missing key are told apart by error code, so callers get distinct
            // StorageException cases.
            return await _amazonClient.GetObjectStreamAsync(location.Bucket.ToS3Bucket(), location.ToS3Location(), new Dictionary<string, object>()).ConfigureAwait(false);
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

    public async Task WriteObjectAsync(StorageLocation location, Stream stream, CancellationToken cancellationToken = default)
    {
        try
        {
            // Reads the caller's stream from its current position to the end, so the request body
            // is a MemoryStream of known length whatever the source stream supports.
            var fileBytes = await stream.ToArrayBytes();

            // With AutoCloseStream off, the SDK does not close InputStream after the upload.
            var request = new PutObjectRequest
            {
                InputStream = new MemoryStream(fileBytes),
                Key = location.ToS3Location(),
                BucketName = location.Bucket.ToS3Bucket(),
                AutoCloseStream = false
            };
            await _amazonClient.PutObjectAsync(request, cancellationToken);
        }
        catch (AmazonS3Exception e) when (e.NoSuchBucket())
        {
            throw StorageException.BucketNotFound(e, location.Bucket);
        }
    }
    /// <summary>
    /// As above, with the object stored under the given content type.
    /// </summary>
    public async Task WriteObjectAsync(StorageLocation location, Stream stream, string contentType, CancellationToken cancellationToken = default)
    {
        try
        {
            var request = new PutObjectRequest
            {
                InputStream = new MemoryStream(await stream.ToArrayBytes()),
                Key = location.ToS3Location(),
                BucketName = location.Bucket.ToS3Bucket(),
                ContentType = contentType,
                AutoCloseStream = false
            };
            await _amazonClient.PutObjectAsync(request, cancellationToken);
        }
        catch (AmazonS3Exception e) when (e.NoSuchBucket())
        {
            throw StorageException.BucketNotFound(e, location.Bucket);
        }
    }
    public async Task DeleteObjectAsync(StorageLocation location, CancellationToken cancellationToken = default)
    {
        try
        {
            // A missing bucket or key is ignored, so deleting twice, or deleting something never
            // written, completes without error.
            await _amazonClient.DeleteObjectAsync(location.Bucket.ToS3Bucket(), location.ToS3Location(), cancellationToken);
        }
        catch (AmazonS3Exception e) when (e.NoSuchBucket() || e.NoSuchKey())
        {
            // Delete option should be idempotent
        }
    }
    public async Task CopyObjectAsync(StorageLocation oldLocation, StorageLocation newLocation, CancellationToken cancellationToken = default)
    {
        try
        {
            // Source and destination may be in different buckets. A NoSuchBucket error is reported
            // against the destination bucket.
            await _amazonClient.CopyObjectAsync(
                oldLocation.Bucket.ToS3Bucket(),
                oldLocation.ToS3Location(),
                newLocation.Bucket.ToS3Bucket(),
                newLocation.ToS3Location(),
                cancellationToken);
        }
        catch (AmazonS3Exception e) when (e.NoSuchBucket())
        {
            throw StorageException.BucketNotFound(e, newLocation.Bucket);
        }
    }

    public void Dispose()
    {
        // Disposes the injected SDK client, so no method here works after Dispose.
        _amazonClient.Dispose();
    }

    public async Task<StorageBlobProperties> GetObjectPropertiesAsync(StorageLocation location, CancellationToken cancellationToken = default)
    {
        throw new NotSupportedException();
    }
    public async Task<GetItemsResponse> GetItemsAsync(GetItemsRequest request, CancellationToken cancellationToken = default)
    {
        throw new NotSupportedException();
    }
    public async Task CleanupLocationAsync(CleanupFilesRequest request, CancellationToken cancellationToken = default)
    {
        throw new NotSupportedException();
    }
    public async Task ReadObjectAsync(StorageLocation location, Stream stream, CancellationToken cancellationToken = default)
    {
        throw new NotSupportedException();
    }
    public async Task TestAsync(CancellationToken cancellationToken = default)
    {
        throw new NotSupportedException();
    }
    public async Task<IEnumerable<StorageBucket>> ListBucketsAsync(CancellationToken cancellationToken = default)
    {
        throw new NotSupportedException();
    }
    public async Task DeleteBucketAsync(StorageBucket bucket, CancellationToken cancellationToken = default)
    {
        throw new NotSupportedException();
    }
}

public static class CephS3StorageExtensions
{
    /// <summary>
    /// S3 bucket names must be lowercase. The invariant culture keeps the result the same on every
    /// machine locale.
    /// </summary>
    public static string ToS3Bucket(this StorageBucket bucket) => bucket.Name.ToLower(CultureInfo.InvariantCulture);
    /// <summary>
    /// Joins the prefix levels and the key with "/". For example, levels ["a","b"] and key "f.txt"
    /// give "a/b/f.txt".
    /// </summary>
    public static string ToS3Location(this StorageLocation objectLocation)
    {
        var sb = new List<string>();

        // A null ContentPrefix or an empty Levels list adds no segments.
        if (objectLocation.ContentPrefix?.Levels.Count > 0)
        {
            sb.AddRange(objectLocation.ContentPrefix.Levels);
        }

        if (!string.IsNullOrWhiteSpace(objectLocation.Key))
        {
            sb.Add(objectLocation.Key);
        }
        else // Folder case
        {
            // An empty last segment makes Join end with a slash: levels ["a","b"] with a blank or
            // whitespace key give "a/b/". With no levels either, the result is the empty string.
            sb.Add(string.Empty);
        }

        return string.Join("/", sb);
    }
    public static async Task<byte[]> ToArrayBytes(this Stream stream)
    {
        // Copies in 4096-byte chunks until ReadAsync returns 0. A 10000-byte stream takes reads of
        // 4096, 4096 and 1808 bytes. The source stream is neither rewound nor disposed.
        var buffer = new byte[4096];
        using (var ms = new MemoryStream())
        {
            int read;
            while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
            {
                ms.Write(buffer, 0, read);
            }

            return ms.ToArray();
        }
    }
    /// <summary>
    /// Splits the string on ';' into name=value pairs and reads each property under its own name,
    /// as in "Host=...;Port=443;...". Port is read as int and UseSecureProtocol as bool.
    /// </summary>
    public static Common.Configurations.CephS3StorageConfiguration Parse(this string connectionString)
    {
        var parser = new ConnectionStringParser(connectionString, ';', '=');

        return new Common.Configurations.CephS3StorageConfiguration
        {
            Host = parser.GetValue(nameof(Common.Configurations.CephS3StorageConfiguration.Host), true),
            AccessKey = parser.GetValue(nameof(Common.Configurations.CephS3StorageConfiguration.AccessKey), true),
            SecretKey = parser.GetValue(nameof(Common.Configurations.CephS3StorageConfiguration.SecretKey), true),
            Port = parser.GetValue<int>(nameof(Common.Configurations.CephS3StorageConfiguration.Port), true),
            UseSecureProtocol = parser.GetValue<bool>(nameof(Common.Configurations.CephS3StorageConfiguration.UseSecureProtocol), false)
        };
    }
    /// <summary>
    /// Each helper compares the SDK's ErrorCode with one S3 error code string, for use in exception
    /// filters.
    /// </summary>
    public static bool BucketAlreadyOwned(this AmazonS3Exception exception) => exception.ErrorCode == "BucketAlreadyOwnedByYou";
    public static bool NoSuchBucket(this AmazonS3Exception exception) => exception.ErrorCode == "NoSuchBucket";
    public static bool NoSuchKey(this AmazonS3Exception exception) => exception.ErrorCode == "NoSuchKey";
    public static bool InvalidBucketName(this AmazonS3Exception exception) => exception.ErrorCode == "InvalidBucketName";
}
