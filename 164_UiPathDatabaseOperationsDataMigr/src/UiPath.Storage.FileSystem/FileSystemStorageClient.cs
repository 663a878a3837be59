using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Storage.Client;
using UiPath.Storage.Client.Query;

namespace UiPath.Storage.FileSystem
{
    /// <summary>
    /// Storage in a folder: each bucket is a folder under RootPath, each object a file under its bucket,
    /// the content prefix levels and the key forming its relative path.
    /// </summary>
    public class FileSystemStorageClient : IStorageClient
    {
        private readonly string _rootPath;

        public FileSystemStorageClient(string connectionString, string baseUrl = null)
        {
            _rootPath = Path.GetFullPath(FileSystemStorageClientOptions.Parse(connectionString).RootPath);
            BaseUrl = baseUrl;
        }

        /// <summary>
        /// The address that serves this storage's files, when one does.
        /// </summary>
        public string BaseUrl { get; }

        public Task TestAsync(CancellationToken cancellationToken = default)
        {
            if (!Directory.Exists(_rootPath))
            {
                throw StorageException.InvalidClient(new DirectoryNotFoundException(_rootPath));
            }

            return Task.CompletedTask;
        }

        public Task<IEnumerable<StorageBucket>> ListBucketsAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult<IEnumerable<StorageBucket>>(Directory.Exists(_rootPath)
                ? Directory.GetDirectories(_rootPath).Select(x => new StorageBucket(Path.GetFileName(x))).ToList()
                : new List<StorageBucket>());

        public Task<bool> BucketExistsAsync(StorageBucket bucket, CancellationToken cancellationToken = default) =>
            Task.FromResult(Directory.Exists(BucketPath(bucket)));

        public Task CreateBucketAsync(StorageBucket bucket, CancellationToken cancellationToken = default)
        {
            Directory.CreateDirectory(BucketPath(bucket));
            return Task.CompletedTask;
        }

        public Task DeleteBucketAsync(StorageBucket bucket, CancellationToken cancellationToken = default)
        {
            if (Directory.Exists(BucketPath(bucket)))
            {
                Directory.Delete(BucketPath(bucket), true);
            }

            return Task.CompletedTask;
        }

        public Task<bool> ObjectExistsAsync(StorageLocation location, CancellationToken cancellationToken = default) =>
            Task.FromResult(File.Exists(ObjectPath(location)));

        public async Task ReadObjectAsync(StorageLocation location, Stream stream, CancellationToken cancellationToken = default)
        {
            using var source = await GetObjectStreamAsync(location, cancellationToken);
            await source.CopyToAsync(stream, cancellationToken);
        }

        public Task<Stream> GetObjectStreamAsync(StorageLocation location, CancellationToken cancellationToken = default)
        {
            var path = ObjectPath(location);
            if (!File.Exists(path))
            {
                throw StorageException.LocationNotFound(new FileNotFoundException(path), location);
            }

            return Task.FromResult<Stream>(File.OpenRead(path));
        }

        public Task WriteObjectAsync(StorageLocation location, Stream stream, CancellationToken cancellationToken = default) =>
            WriteObjectAsync(location, stream, null, cancellationToken);

        /// <summary>
        /// The bucket must exist; the folders of the prefix are created.
        /// </summary>
        public async Task WriteObjectAsync(StorageLocation location, Stream stream, string contentType, CancellationToken cancellationToken = default)
        {
            if (!Directory.Exists(BucketPath(location.Bucket)))
            {
                throw StorageException.BucketNotFound(new DirectoryNotFoundException(BucketPath(location.Bucket)), location.Bucket);
            }

            var path = ObjectPath(location);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using var target = File.Create(path);
            await stream.CopyToAsync(target, cancellationToken);
        }

        public async Task CopyObjectAsync(StorageLocation oldLocation, StorageLocation newLocation, CancellationToken cancellationToken = default)
        {
            using var source = await GetObjectStreamAsync(oldLocation, cancellationToken);
            await WriteObjectAsync(newLocation, source, cancellationToken);
        }

        public Task DeleteObjectAsync(StorageLocation location, CancellationToken cancellationToken = default)
        {
            File.Delete(ObjectPath(location));
            return Task.CompletedTask;
        }

        public Task<StorageBlobProperties> GetObjectPropertiesAsync(StorageLocation location, CancellationToken cancellationToken = default)
        {
            var file = new FileInfo(ObjectPath(location));
            return Task.FromResult(file.Exists
                ? new StorageBlobProperties { Exists = true, Length = file.Length, CreatedOn = file.CreationTimeUtc, LastModified = file.LastWriteTimeUtc }
                : new StorageBlobProperties { Exists = false });
        }

        public Task<GetItemsResponse> GetItemsAsync(GetItemsRequest request, CancellationToken cancellationToken = default)
        {
            var folder = FolderPath(request.Location);
            if (!Directory.Exists(folder))
            {
                return Task.FromResult(GetItemsResponse.Empty);
            }

            var bucketPath = BucketPath(request.Location.Bucket);
            var (filter, _) = GetItemsFilter.CompileFilterAtLocation(request.Filter, request.Location.ToPath().TrimEnd('/'));
            string Relative(string path) => Path.GetRelativePath(bucketPath, path).Replace(Path.DirectorySeparatorChar, '/');

            var items = new List<BlobItem>();
            if (request.GetDirs)
            {
                items.AddRange(Directory.GetDirectories(folder).Select(x => new BlobItem { FullName = Relative(x), ItemType = BlobItemType.Directory }));
            }

            if (request.GetFiles)
            {
                var option = request.Recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                items.AddRange(Directory.GetFiles(folder, "*", option)
                    .Select(x => new BlobItem { FullName = Relative(x), Size = new FileInfo(x).Length, ItemType = BlobItemType.File })
                    .Where(x => filter(x.FullName)));
            }

            IEnumerable<BlobItem> result = items.OrderBy(x => x.FullName, StringComparer.Ordinal);
            if (request.Skip.HasValue) result = result.Skip(request.Skip.Value);
            if (request.Take.HasValue) result = result.Take(request.Take.Value);
            return Task.FromResult(new GetItemsResponse { Items = result.ToList() });
        }

        /// <summary>
        /// Deletes the files under the location; the bucket's folder too when the request says so.
        /// </summary>
        public Task CleanupLocationAsync(CleanupFilesRequest request, CancellationToken cancellationToken = default)
        {
            if (request.DeleteContainer)
            {
                return DeleteBucketAsync(request.Location.Bucket, cancellationToken);
            }

            var folder = FolderPath(request.Location);
            if (Directory.Exists(folder))
            {
                foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    File.Delete(file);
                }
            }

            return Task.CompletedTask;
        }

        private string BucketPath(StorageBucket bucket) => Path.Combine(_rootPath, bucket.Name);

        private string ObjectPath(StorageLocation location) =>
            Path.Combine(BucketPath(location.Bucket), location.ToPath(Path.DirectorySeparatorChar));

        private string FolderPath(StorageLocation location) =>
            Path.Combine(BucketPath(location.Bucket), location.ToPath(Path.DirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar));
    }
}
