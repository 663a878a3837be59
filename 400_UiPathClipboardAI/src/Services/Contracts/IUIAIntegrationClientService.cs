using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.ClipboardAI.Services.Contracts
{
    /// <summary>
    /// Bridge to an integration host that can supply standalone access tokens.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal interface IUIAIntegrationClientService
    {
        /// <summary>
        /// Whether the integration client is available/connected/initialized
        /// </summary>
        bool IsAvailable { get; }

        /// <summary>
        /// Get the access token from the standalone session
        /// </summary>
        /// <param name="refresh">whether to refresh the access token if it is expired</param>
        /// <param name="token">token to cancel the operation, if any</param>
        /// <returns>the access token from the standalone session</returns>
        Task<string> GetAccessTokenAsync(bool refresh, CancellationToken token);
    }
}
