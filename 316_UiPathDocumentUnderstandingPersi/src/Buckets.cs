using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.DocumentUnderstanding.Persistence
{
    /// <summary>
    /// Buckets operations, on the server's OData routes.
    /// </summary>
    public class Buckets : IBuckets
    {
        private const string FileOperations = "UiPath.Server.Configuration.OData.";

        public Buckets(UiPathWebApi client)
        {
            Client = client;
        }

        public UiPathWebApi Client { get; }

        public Task<ODataValueIEnumerableBucketDto> GetAsync(string expand = null, string filter = null,
            CancellationToken cancellationToken = default)
        {
            return WebApiRequest.SendAsync<ODataValueIEnumerableBucketDto>(Client, HttpMethod.Get,
                "odata/Buckets" + WebApiRequest.Query(("$expand", expand), ("$filter", filter)), null,
                cancellationToken);
        }

        public Task<BlobFileAccessDto> GetReadUriByKeyAsync(long key, string path,
            CancellationToken cancellationToken = default)
        {
            return WebApiRequest.SendAsync<BlobFileAccessDto>(Client, HttpMethod.Get,
                $"odata/Buckets({key})/{FileOperations}GetReadUri" + WebApiRequest.Query(("path", path)), null,
                cancellationToken);
        }

        public Task<BlobFileAccessDto> GetWriteUriByKeyAsync(long key, string path,
            CancellationToken cancellationToken = default)
        {
            return WebApiRequest.SendAsync<BlobFileAccessDto>(Client, HttpMethod.Get,
                $"odata/Buckets({key})/{FileOperations}GetWriteUri" + WebApiRequest.Query(("path", path)), null,
                cancellationToken);
        }

        public Task DeleteFileByKeyAsync(long key, string path, CancellationToken cancellationToken = default)
        {
            return WebApiRequest.SendAsync<object>(Client, HttpMethod.Delete,
                $"odata/Buckets({key})/{FileOperations}DeleteFile" + WebApiRequest.Query(("path", path)), null,
                cancellationToken);
        }
    }
}
