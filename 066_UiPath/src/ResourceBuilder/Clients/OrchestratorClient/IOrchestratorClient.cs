/*
 * Exposes a single Orchestrator call that patches resource overwrites from a request object.
 */
using UiPath.ResourceBuilder.Clients.OrchestratorClient.Models;

namespace UiPath.ResourceBuilder.Clients.OrchestratorClient;

public interface IOrchestratorClient
{
    Task PatchResourceOverwritesAsync(PatchResourceOverwritesRequest parameters, CancellationToken cancellationToken);
}
