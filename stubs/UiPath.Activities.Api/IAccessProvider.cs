// Stand-in for the activities API's access provider: the host's handle for reaching its cloud
// services on a caller's behalf. The host implements it; the parts hand it on or ask it for a
// service's address and a token.
using System.Threading.Tasks;

namespace UiPath.Activities.Api.Base
{
    public interface IAccessProvider
    {
        /// <summary>The address of the service that the scope names.</summary>
        Task<string> GetResourceUrl(string scope);

        /// <summary>A token for the scope; force asks for a new one instead of a cached one.</summary>
        Task<string> GetAccessToken(string scope, bool force = false);
    }
}

namespace UiPath.Activities.Api.Base
{
    public static class AccessProviderExtensions
    {
        /// <summary>The address of the service that the scope names, unless the caller has given up.</summary>
        public static Task<string> GetResourceUrl(this IAccessProvider accessProvider, string scope, System.Threading.CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return accessProvider.GetResourceUrl(scope);
        }
    }
}
