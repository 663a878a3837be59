/*
 * Contract for copying a stream's bytes to or from a blob path in a numbered bucket.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UiPath.DocumentUnderstanding.Persistence
{
    public interface IBlobFileAccess
    {
        Task Upload(long bucketId, string blobPath, Stream content);
        Task Download(long bucketId, string blobPath, Stream content);
    }
}
