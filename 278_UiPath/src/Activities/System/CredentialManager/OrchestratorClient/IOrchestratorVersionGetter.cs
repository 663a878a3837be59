/*
 * Abstracts fetching the list of API versions an Orchestrator instance supports, given its URI, a
 * millisecond timeout and a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Activities.System.CredentialManager.OrchestratorClient
{
    internal interface IOrchestratorVersionGetter
    {
        Task<List<global::System.Version>> GetSupportedApiVersions(string orchestratorUri, int timeoutInMs, CancellationToken ct);
    }
}
