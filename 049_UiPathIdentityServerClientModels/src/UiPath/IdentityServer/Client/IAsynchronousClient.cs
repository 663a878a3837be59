using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Sends a request built from <see cref="RequestOptions"/> to a path under the configuration's
    /// base path; the typed calls read the response body as <typeparamref name="T"/>.
    /// </summary>
    public interface IAsynchronousClient
    {
        Task<HttpOperationResponse<T>> GetAsync<T>(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<T>> PostAsync<T>(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> PostAsync(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<T>> PutAsync<T>(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> PutAsync(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<T>> PatchAsync<T>(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> PatchAsync(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<T>> DeleteAsync<T>(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> DeleteAsync(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default);
    }
}
