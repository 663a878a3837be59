using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Storage.Client
{
    /// <summary>
    /// Issues access details so directories and files can be transferred outside this client.
    /// </summary>
    public interface IStorageOffload
    {
        /// <summary>
        /// Generates access information for a directory, so that it can be downloaded or uploaded externally.
        /// </summary>
        /// <param name="location">The directory to access.</param>
        Task<StorageAccessInfo> GetDirectoryAccessInfoAsync(
            StorageLocation location,
            StorageAccessPolicy policy,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Generates access information for a file, so that it can be downloaded or uploaded externally.
        /// </summary>
        /// <param name="location">The file to access.</param>
        Task<StorageAccessInfo> GetObjectAccessInfoAsync(
            StorageLocation location,
            StorageAccessPolicy policy,
            CancellationToken cancellationToken = default);
    }
}
