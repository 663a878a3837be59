using System;

namespace UiPath.Orchestrator.Core.HttpClientSupport
{
    /// <summary>
    /// Exposes the functionality of HttpClientFactory
    /// </summary>
    public interface IHttpClientFactory
    {
        /// <summary>
        /// This methods calls the underlying HttpMessageHandlerFactory for the given name.
        /// If no factory method is provided (null), the supplied name will be then used to extract the base address from the configuration.
        /// </summary>
        /// <param name="name">Provides the configuration name for the HttpClient objects</param>
        /// <param name="factory">An optional parameter which can be used to provide an HttpClient instance of our own </param>
        /// <returns>HttpClient</returns>
        System.Net.Http.HttpClient CreateClient(string name = null, Func<System.Net.Http.HttpClient> factory = null);
    }
}
