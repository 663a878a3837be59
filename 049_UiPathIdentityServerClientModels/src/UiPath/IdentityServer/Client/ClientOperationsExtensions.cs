using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Extension methods for Client.
    /// </summary>
    public static class ClientOperationsExtensions
    {
        /// <summary>
        /// The well-known clients of the identity service, by name; the response is disposed once
        /// its body is read.
        /// </summary>
        public static async Task<IDictionary<string, object>> GetWellKnownClientsAsync(this IClientOperations operations, CancellationToken cancellationToken = default)
        {
            using (var result = await operations.GetWellKnownClientsWithHttpMessagesAsync(null, cancellationToken).ConfigureAwait(false))
            {
                return result.Body;
            }
        }
    }
}
