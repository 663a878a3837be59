/*
 * Produces an Orchestrator client through one asynchronous, cancellable call.
 */
using UiPath.ResourceBuilder.Clients.OrchestratorClient;

namespace UiPath.ResourceBuilder.Clients.AutomationSolutions;

public interface IOrchestratorClientFactory
{
    Task<IOrchestratorClient> GetClientAsync(CancellationToken cancellationToken);
}
