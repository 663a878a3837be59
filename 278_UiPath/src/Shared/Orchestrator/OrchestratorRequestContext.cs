using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Activities.Api.Base;

namespace UiPath.Shared.Orchestrator
{
    /// <summary>What a request to the server goes with: the server's address, the robot's key and who signs it.</summary>
    public class OrchestratorRequestContext
    {
        public string OrchestratorUri { get; set; }

        public string RobotKey { get; set; }

        public IOrchestratorAccessProvider AccessProvider { get; set; }
    }

    /// <summary>Hands out the bearer token of the server's requests.</summary>
    public interface IOrchestratorAccessProvider
    {
        Task<string> GetAccessToken(bool forceRefresh, CancellationToken cancellationToken);
    }

    /// <summary>Builds the server's access provider over the designer's access provider (the server's scope).</summary>
    public class AccessProviderFactory
    {
        public IOrchestratorAccessProvider CreateAccessProvider(IAccessProvider accessProvider)
        {
            return accessProvider == null ? null : new ScopedAccessProvider(accessProvider);
        }

        private sealed class ScopedAccessProvider : IOrchestratorAccessProvider
        {
            private const string OrchestratorScopeName = "orchestrator";
            private readonly IAccessProvider _accessProvider;

            public ScopedAccessProvider(IAccessProvider accessProvider) => _accessProvider = accessProvider;

            public Task<string> GetAccessToken(bool forceRefresh, CancellationToken cancellationToken)
            {
                cancellationToken.ThrowIfCancellationRequested();
                return _accessProvider.GetAccessToken(OrchestratorScopeName, forceRefresh);
            }
        }
    }

    /// <summary>A way of reading a robot's asset from the server.</summary>
    internal interface IGetAssetStrategy
    {
        Task<HttpResponseMessage> Retrieve(string assetName, CancellationToken ct, int timeout);
    }
}
