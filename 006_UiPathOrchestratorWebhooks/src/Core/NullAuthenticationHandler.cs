using System.Net.Http;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Webhooks.Core
{
    /// <summary>
    /// Authentication hanlder that does nothing (NO-OP pattern).
    /// </summary>
    internal sealed class NullAuthenticationHandler : IWebhookAuthenticationHandler
    {
        /// <summary>
        /// Private constructor; use Instance, which is shared and stateless.
        /// </summary>
        private NullAuthenticationHandler()
        {
        }

        /// <summary>
        /// Gets a singleton instance of <see cref="NullAuthenticationHandler"/>.
        /// </summary>
        public static NullAuthenticationHandler Instance { get; } = new();

        /// <inheritdoc/>
        public Task AuthenticateAsync(HttpRequestMessage request) => Task.CompletedTask;
    }
}
