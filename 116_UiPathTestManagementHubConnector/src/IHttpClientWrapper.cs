using System.Net.Http;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.Connectors.Api.Client
{

    /// <summary>
    /// http client wrapper interface
    /// </summary>
    public interface IHttpClientWrapper
    {

        /// <summary>
        /// provides access into the httpclient class
        /// </summary>
        HttpClient Client { get; }

        /// <summary>
        /// Performs http client get request with exception wrap
        /// </summary>
        /// <param name="requestUri">the final url fragment for the api request</param>
        /// <exception cref="HttpClientApiException">exception raised when an api call fails</exception>
        /// <returns></returns>
        Task<HttpResponseMessage> GetAsync(string requestUri);

        /// <summary>
        /// Performs http client post request with exception wrap
        /// </summary>
        /// <param name="requestUri">the final url fragment for the api request</param>
        /// <param name="content">
        /// json content encoded in UTF8 string
        /// </param>
        Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content);

        /// <summary>
        /// Performs http client patch request with exception wrap
        /// </summary>
        /// <param name="requestUri">the final url fragment for the api request</param>
        /// <param name="content">
        /// http request content encoded in UTF8
        /// </param>
        /// <exception cref="HttpClientApiException">exception raised when an api call fails</exception>
        /// <returns></returns>
        Task<HttpResponseMessage> PatchAsync(string requestUri, HttpContent content);

        /// <summary>
        /// Performs http client put request with exception wrap
        /// </summary>
        /// <param name="requestUri">the final url fragment for the api request</param>
        /// <param name="content">
        /// http request content encoded in UTF8
        /// </param>
        /// <exception cref="HttpClientApiException">exception raised when an api call fails</exception>
        /// <returns></returns>
        Task<HttpResponseMessage> PutAsync(string requestUri, HttpContent content);

        /// <summary>
        /// Performs http client delete request with exception wrap
        /// </summary>
        /// <param name="requestUri">the final url fragment for the api request</param>
        /// <exception cref="HttpClientApiException">exception raised when an api call fails</exception>
        /// <returns></returns>
        Task<HttpResponseMessage> DeleteAsync(string requestUri);
    }
}
