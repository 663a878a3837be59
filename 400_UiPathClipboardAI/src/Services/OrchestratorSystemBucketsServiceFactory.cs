/*
 * Builds an Orchestrator system buckets service each time CreateAsync is called. It resolves the
 * Orchestrator URL through the access provider service and wraps that same service in an adapter
 * that supplies tokens. It then creates an OrchestratorService from that context and wraps it.
 * Each call produces a new context, adapter and service; nothing is cached between calls.
 */
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Orchestrator;
using UiPath.ClipboardAI.Services.Contracts;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Threading;

namespace UiPath.ClipboardAI.Services;

[ExcludeFromCodeCoverage]
internal class OrchestratorSystemBucketsServiceFactory : IOrchestratorSystemBucketsServiceFactory
{
    private readonly IAccessProviderService _accessProviderService;

    public OrchestratorSystemBucketsServiceFactory(IAccessProviderService accessProviderService)
    {
        _accessProviderService = accessProviderService;
    }

    public async Task<IOrchestratorSystemBucketsService> CreateAsync()
    {
        var orchService = await CreateOrchestratorServiceAsync();
        return new OrchestratorSystemBucketsService(orchService);
    }
    
    private async Task<IOrchestratorService> CreateOrchestratorServiceAsync()
    {
        var context = await CreateContextAsync();
        return OrchestratorService.Create(context);
    }

    private async Task<OrchestratorContext> CreateContextAsync()
    {
        // The URL is looked up by the resource name "Orchestrator" and awaited before the context
        // is built.
        var orchestratorUrl = await _accessProviderService.GetResourceUrlAsync("Orchestrator");
        return new OrchestratorContext
        {
            AccessProvider = GetAccessProvider(),
            OrchestratorUri = orchestratorUrl
        };
    }

    private IAccessProvider GetAccessProvider()
    {
        return new OrchestratorAccessProvider(_accessProviderService);
    }

    /// <summary>
    /// Adapts IAccessProviderService to the IAccessProvider shape that OrchestratorContext expects.
    /// </summary>
    private class OrchestratorAccessProvider : IAccessProvider
    {
        private readonly IAccessProviderService _accessProviderService;

        public OrchestratorAccessProvider(IAccessProviderService accessProviderService)
        {
            _accessProviderService = accessProviderService;
        }
        /// <summary>
        /// Only requestRefreshToken is forwarded; the scope and cancellation token are not used, so
        /// every request returns the AI Fabric access token.
        /// </summary>
        public Task<string> GetAccessTokenAsync(string scope = "Orchestrator", bool requestRefreshToken = false, CancellationToken token = default)
        {
            return _accessProviderService.GetAiFabricAccessTokenAsync(requestRefreshToken);
        }
    }
}
