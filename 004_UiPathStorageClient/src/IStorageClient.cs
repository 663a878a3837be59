using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Storage.Client.Query;

namespace UiPath.Storage.Client
{
    /// <summary>
    /// Defines a client able to perform CRUD operations on buckets and objects.
    /// </summary>
    public interface IStorageClient
    {
        /// <summary>
        /// Tests the storage client asynchronously.
        /// </summary>
        /// <param name="cancellationToken">A token allows for the task to be cancelled.</param>
        Task TestAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets a collection of the existing storage buckets.
        /// </summary>
        /// <param name="cancellationToken">A token allows for the task to be cancelled.</param>
        /// <returns>A task that represents the operation.</returns>
        Task<IEnumerable<StorageBucket>> ListBucketsAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Checks if a bucket with a specified name already exists in the storage.
        /// </summary>
        /// <param name="bucket">The storage bucket descriptor.</param>
        /// <param name="cancellationToken">A token allows for the task to be cancelled.</param>
        /// <returns>
        /// A boolean indicating whether the bucket exists.
        /// </returns>
        Task<bool> BucketExistsAsync(StorageBucket bucket, CancellationToken cancellationToken = default);

        /// <summary>
        /// Creates a bucket in the storage.
        /// </summary>
        /// <param name="bucket">The storage bucket descriptor.</param>
        /// <param name="cancellationToken">A token allows for the task to be cancelled.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task CreateBucketAsync(StorageBucket bucket, CancellationToken cancellationToken = default);

        /// <summary>
        /// Deletes a bucket in the storage.
        /// </summary>
        /// <param name="bucket">The storage bucket descriptor.</param>
        /// <param name="cancellationToken">A token allows for the task to be cancelled.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task DeleteBucketAsync(StorageBucket bucket, CancellationToken cancellationToken = default);

        /// <summary>
        /// Checks asynchronously whether an object exists at a specified storage location.
        /// </summary>
        /// <param name="location">The storage bucket and key.</param>
        /// <param name="cancellationToken">A token allows for the task to be cancelled.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task<bool> ObjectExistsAsync(
            StorageLocation location,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Downloads an object asynchronously from a specified storage location.
        /// </summary>
        /// <param name="location">The storage bucket and key.</param>
        /// <param name="stream">The destination stream for the object.</param>
        /// <param name="cancellationToken">A token allows for the task to be cancelled.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task ReadObjectAsync(
            StorageLocation location,
            Stream stream,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Downloads an object asynchronously from a specified storage location.
        /// </summary>
        /// <param name="location">The storage bucket and key.</param>
        /// <param name="cancellationToken">A token allows for the task to be cancelled.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        /// <remarks>Avoid using the returned stream after the calling context has returned.</remarks>
        Task<Stream> GetObjectStreamAsync(StorageLocation location, CancellationToken cancellationToken = default);

        /// <summary>
        /// Uploads an object from a stream to a specified storage location.
        /// </summary>
        /// <param name="location">The storage bucket and key.</param>
        /// <param name="stream">The object source stream.</param>
        /// <param name="cancellationToken">A token allows for the task to be cancelled.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task WriteObjectAsync(
            StorageLocation location,
            Stream stream,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Uploads an object from a stream to a specified storage location.
        /// </summary>
        /// <param name="location">The storage bucket and key.</param>
        /// <param name="stream">The object source stream.</param>
        /// <param name="contentType">The content type associated with the stream.</param>
        /// <param name="cancellationToken">A token allows for the task to be cancelled.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task WriteObjectAsync(
            StorageLocation location,
            Stream stream,
            string contentType,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Copies an object from one location to another, leaving the source in place.
        /// </summary>
        Task CopyObjectAsync(
            StorageLocation oldLocation,
            StorageLocation newLocation,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Deletes the object at a location.
        /// </summary>
        Task DeleteObjectAsync(
            StorageLocation location,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the properties of a storage object.
        /// </summary>
        /// <param name="location">The storage bucket and key.</param>
        /// <param name="cancellationToken">A token allows for the task to be cancelled.</param>
        /// <returns>A task that represents the operation.</returns>
        Task<StorageBlobProperties> GetObjectPropertiesAsync(
            StorageLocation location,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets a collection of all the items from a certain location,
        /// filtered by the specified request.
        /// </summary>
        Task<GetItemsResponse> GetItemsAsync(
            GetItemsRequest request,
            CancellationToken cancellationToken = default);
        
        /// <summary>
        /// Cleans up files at a location as described by the request.
        /// </summary>
        Task CleanupLocationAsync(
            CleanupFilesRequest request,
            CancellationToken cancellationToken = default
            );
    }
}
