using System;
using System.Net.Http;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Exceptions;

namespace UiPath.TestManagementHub.Connectors.Api.Client
{

    /// <summary>
    /// http client wrapper service that wraps http client with specific additions such as exception wrapping
    /// </summary>
    public class HttpClientWrapper : IHttpClientWrapper
    {
        /// <summary>
        /// contructs an http client wrapper with the provided http client
        /// </summary>
        /// <param name="client">the http client to be wrapped</param>
        /// <remarks>
        /// Use IHttpClientFactory to create http clients in order to properly mange resources
        /// </remarks>
        public HttpClientWrapper(HttpClient client)
        {
            // The client is held but never disposed here; its lifetime is left to the factory that
            // created it.
            Client = client;
        }

        /// <summary>
        /// the http client object instance
        /// </summary>
        public HttpClient Client { get; }

        /// <summary>
        /// Performs http client request with exception wrap
        /// </summary>
        /// <param name="requestUri">the final url fragment for the api request</param>
        /// <exception cref="HttpClientApiException">exception raised when an api call fails</exception>
        /// <returns></returns>
        public async Task<HttpResponseMessage> GetAsync(string requestUri)
        {
            return await TryClientAction(() => Client.GetAsync(requestUri));
        }

        /// <summary>
        /// Performs http client patch request with exception wrap
        /// </summary>
        /// <param name="requestUri">the final url fragment for the api request</param>
        /// <param name="content">
        /// http request content encoded in UTF8
        /// </param>
        /// <exception cref="HttpClientApiException">exception raised when an api call fails</exception>
        /// <returns></returns>
        public async Task<HttpResponseMessage> PatchAsync(string requestUri, HttpContent content)
        {
            return await TryClientAction(() => Client.PatchAsync(requestUri, content));
        }

        /// <summary>
        /// Performs http client post request with exception wrap
        /// </summary>
        /// <param name="requestUri">the final url fragment for the api request</param>
        /// <param name="content">
        /// http request content encoded in UTF8
        /// </param>
        /// <exception cref="HttpClientApiException">exception raised when an api call fails</exception>
        /// <returns></returns>
        public virtual async Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content)
        {
            return await TryClientAction(() => Client.PostAsync(requestUri, content));
        }

        /// <summary>
        /// Performs http client put request with exception wrap
        /// </summary>
        /// <param name="requestUri">the final url fragment for the api request</param>
        /// <param name="content">
        /// http request content encoded in UTF8
        /// </param>
        /// <exception cref="HttpClientApiException">exception raised when an api call fails</exception>
        /// <returns></returns>
        public async Task<HttpResponseMessage> PutAsync(string requestUri, HttpContent content)
        {
            return await TryClientAction(() => Client.PutAsync(requestUri, content));
        }

        /// <summary>
        /// Performs http client delete request with exception wrap
        /// </summary>
        /// <param name="requestUri">the final url fragment for the api request</param>
        /// <exception cref="HttpClientApiException">exception raised when an api call fails</exception>
        /// <returns></returns>
        public async Task<HttpResponseMessage> DeleteAsync(string requestUri)
        {
            return await TryClientAction(() => Client.DeleteAsync(requestUri));
        }

        /// <summary>
        /// Every wrapper call goes through here so that network failures and timeouts reach callers
        /// as one exception type, HttpClientApiException, with the original kept as the inner
        /// exception.
        /// </summary>
        private async Task<HttpResponseMessage> TryClientAction(Func<Task<HttpResponseMessage>> clientAction)
        {
            try
            {
                // Awaiting inside the try is needed; returning the task without awaiting would let
                // its exception escape the catch.
                return await clientAction();
            }
            catch (Exception exc) when (exc is HttpRequestException || exc is OperationCanceledException)
            {
                // The false argument is passed to HttpClientApiException as it defines it; the
                // message is copied from the original exception.
                throw new HttpClientApiException(exc.Message, exc, false);
            }
        }
    }
}
