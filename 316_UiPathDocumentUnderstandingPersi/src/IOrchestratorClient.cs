/*
 * Contract for the Orchestrator calls this library uses: looking up a bucket id by name, getting
 * blob access objects for reading or writing a path in a bucket, creating and reading tasks, and
 * deleting a file by bucket and path.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.DocumentUnderstanding.Persistence
{
    public interface IOrchestratorClient
    {
        /// <summary>
        /// The nullable return lets a lookup give no id, so callers must check it before passing it
        /// on.
        /// </summary>
        Task<long?> GetBucketIdByNameAsync(string name, CancellationToken cancellationToken = default);

        /// <summary>
        /// Expiry and cancellation are optional, and a null expiry leaves the duration to the
        /// implementation.
        /// </summary>
        Task<IBlobFileAccess> GetWriteUriByKeyAsync(long bucketId,
            string path,
            int? expiryInMinutes = null,
            CancellationToken cancellationToken = default);

        Task<IBlobFileAccess> GetReadUriByKeyAsync(long bucketId,
            string path,
            int? expiryInMinutes = null,
            CancellationToken cancellationToken = default);

        Task<TaskDataDto> CreateTaskAsync(TaskCreateRequest taskCreateRequest,
            CancellationToken cancellationToken = default);

        Task<TaskDataDto> GetTaskDataByIdAsync(long taskId, CancellationToken cancellationToken = default);

        Task DeleteFileByKeyAsync(
            long bucketId,
            string path,
            CancellationToken cancellationToken = default);
    }
}
