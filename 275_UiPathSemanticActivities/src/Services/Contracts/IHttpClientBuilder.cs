using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// Builds HTTP clients for the proxy and holds the per-session header values that go with them.
    /// </summary>
    internal interface IHttpClientBuilder
    {
        public string SemanticProxyServer { get; }

        /// <summary>
        /// Creates a client that should be used for the current duration of the activity execution
        /// </summary>
        /// <param name="name">The name for the client. Used for logging!</param>
        public IHttpClient Create(string name);

        /// <summary>
        /// Creates a transient client that should not be used after the current activity execution
        /// </summary>
        /// <param name="name">The name for the client. Used for logging!</param>
        public IHttpClient CreateTransient(string name);

        /// <summary>
        /// The headers added to every request made by the built clients.
        /// </summary>
        public Dictionary<string, string> GetDefaultRequestHeaders();

        Task<string> GetAuthorizationHeaderValueAsync();

        /// <summary>
        /// The operation id is stored here and later returned by GetOperationId.
        /// </summary>
        void SetOperationId(string id);

        void SetBuildVersion(string buildVersion);

        void SetConsumer(string consumer);

        string GetOperationId();

        public string GetSessionId();
    }
}
