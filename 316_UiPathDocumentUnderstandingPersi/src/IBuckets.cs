using System.Threading;
using System.Threading.Tasks;

namespace UiPath.DocumentUnderstanding.Persistence
{
    /// <summary>
    /// Storage buckets: their list, and signed links to read or write one file of a bucket.
    /// </summary>
    public interface IBuckets
    {
        Task<ODataValueIEnumerableBucketDto> GetAsync(string expand = null, string filter = null,
            CancellationToken cancellationToken = default);

        Task<BlobFileAccessDto> GetReadUriByKeyAsync(long key, string path,
            CancellationToken cancellationToken = default);

        Task<BlobFileAccessDto> GetWriteUriByKeyAsync(long key, string path,
            CancellationToken cancellationToken = default);

        Task DeleteFileByKeyAsync(long key, string path, CancellationToken cancellationToken = default);
    }
}
