using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Storage.AWS;
using UiPath.Storage.Client;
using UiPath.Storage.Client.Query;

namespace UiPath.Storage.Minio
{
    /// <summary>
    /// Storage on a MinIO server, from a connection string such as
    /// "host=miniohost:9001;accessKey=KEY;secretKey=SECRET[;useSsl=true]". MinIO speaks the S3 protocol,
    /// so the calls go through the S3 client with path-style addresses.
    /// </summary>
    public class MinioStorageClient : IStorageClient
    {
        private readonly IStorageClient _client;

        public MinioStorageClient(string connectionString)
        {
            var parser = new ConnectionStringParser(connectionString);
            var useSsl = parser.GetValue<bool>("useSsl", false);
            _client = new AmazonS3StorageClient(new AmazonS3StorageClientOptions
            {
                ServiceUrl = (useSsl ? "https://" : "http://") + parser.GetValue("host"),
                AccessKey = parser.GetValue("accessKey"),
                SecretKey = parser.GetValue("secretKey"),
                UseHttp = !useSsl,
                ForcePathStyle = true,
            });
        }

        public Task TestAsync(CancellationToken cancellationToken = default) => _client.TestAsync(cancellationToken);

        public Task<IEnumerable<StorageBucket>> ListBucketsAsync(CancellationToken cancellationToken = default) => _client.ListBucketsAsync(cancellationToken);

        public Task<bool> BucketExistsAsync(StorageBucket bucket, CancellationToken cancellationToken = default) => _client.BucketExistsAsync(bucket, cancellationToken);

        public Task CreateBucketAsync(StorageBucket bucket, CancellationToken cancellationToken = default) => _client.CreateBucketAsync(bucket, cancellationToken);

        public Task DeleteBucketAsync(StorageBucket bucket, CancellationToken cancellationToken = default) => _client.DeleteBucketAsync(bucket, cancellationToken);

        public Task<bool> ObjectExistsAsync(StorageLocation location, CancellationToken cancellationToken = default) => _client.ObjectExistsAsync(location, cancellationToken);

        public Task ReadObjectAsync(StorageLocation location, Stream stream, CancellationToken cancellationToken = default) => _client.ReadObjectAsync(location, stream, cancellationToken);

        public Task<Stream> GetObjectStreamAsync(StorageLocation location, CancellationToken cancellationToken = default) => _client.GetObjectStreamAsync(location, cancellationToken);

        public Task WriteObjectAsync(StorageLocation location, Stream stream, CancellationToken cancellationToken = default) => _client.WriteObjectAsync(location, stream, cancellationToken);

        public Task WriteObjectAsync(StorageLocation location, Stream stream, string contentType, CancellationToken cancellationToken = default) => _client.WriteObjectAsync(location, stream, contentType, cancellationToken);

        public Task CopyObjectAsync(StorageLocation oldLocation, StorageLocation newLocation, CancellationToken cancellationToken = default) => _client.CopyObjectAsync(oldLocation, newLocation, cancellationToken);

        public Task DeleteObjectAsync(StorageLocation location, CancellationToken cancellationToken = default) => _client.DeleteObjectAsync(location, cancellationToken);

        public Task<StorageBlobProperties> GetObjectPropertiesAsync(StorageLocation location, CancellationToken cancellationToken = default) => _client.GetObjectPropertiesAsync(location, cancellationToken);

        public Task<GetItemsResponse> GetItemsAsync(GetItemsRequest request, CancellationToken cancellationToken = default) => _client.GetItemsAsync(request, cancellationToken);

        public Task CleanupLocationAsync(CleanupFilesRequest request, CancellationToken cancellationToken = default) => _client.CleanupLocationAsync(request, cancellationToken);
    }
}
