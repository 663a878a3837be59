/*
 * Builds processes and libraries API clients around an HttpClient that the caller supplies.
 */
using UiPath.Orchestrator.Web.ClientV3;

namespace UiPath.CommandLine.Core.Utils.Contracts;

public interface IOrchestratorTransientClientFactory
{
    IProcessesClient GetProcessesClient(HttpClient httpClient);
    ILibrariesClient GetLibrariesClient(HttpClient httpClient);
}
