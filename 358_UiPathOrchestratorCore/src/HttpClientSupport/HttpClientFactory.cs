/*
 * Keeps one HttpClient per name in a static dictionary so repeated requests for a name reuse the
 * same client. Since the dictionary is static, all factory instances share it, and disposing any
 * instance disposes and removes every client.
 */
namespace UiPath.Orchestrator.Core.HttpClientSupport
{
    using System;
    using System.Collections.Concurrent;
    using System.Net.Http;

    /// <summary>
    /// Its purpose is to manage HttpClient
    /// </summary>
    public sealed class HttpClientFactory : IHttpClientFactory, IDisposable
    {
        public const string DefaultClientName = "DefaultClient";

        private static readonly ConcurrentDictionary<string, HttpClient> _clients = new ConcurrentDictionary<string, HttpClient>();

        public HttpClient CreateClient(string name = null, Func<HttpClient> factory = null)
        {
            name ??= DefaultClientName;
            factory ??= new Func<HttpClient>(() => new HttpClient());
            // The factory delegate matters only the first time a name is seen; later calls return
            // the cached client and ignore it. Under concurrent first calls GetOrAdd may run the
            // delegate more than once but keeps one result.
            return _clients.GetOrAdd(name, _ => factory());
        }

        public void Dispose()
        {
            foreach (var (_, httpClient) in _clients) {
                httpClient.Dispose();
            }
            _clients.Clear();
        }
    }
}
