/*
 * Builds a new processes client or libraries client on each call. Each is built on an HttpClient
 * supplied by the caller and an NSwagClientConfig made from two null arguments. The HttpClient is
 * passed in rather than created here, and the connection data given to the constructor is not read
 * by either method.
 */
using UiPath.CommandLine.Core.Clients;
using UiPath.CommandLine.Core.Utils.Contracts;
using UiPath.Orchestrator.Web.ClientV3;

namespace UiPath.CommandLine.Core.Utils.Impl;

public class OrchestratorTransientClientFactory: IOrchestratorTransientClientFactory
{
    private readonly IOrchestratorConnectionData _orchestratorConnectionData;

    public OrchestratorTransientClientFactory(IOrchestratorConnectionData orchestratorConnectionData)
    {
        _orchestratorConnectionData = orchestratorConnectionData;
    }

    public IProcessesClient GetProcessesClient(HttpClient httpClient)
    {
        return new ProcessesClient(new NSwagClientConfig(null, null), httpClient);
    }

    public ILibrariesClient GetLibrariesClient(HttpClient httpClient)
    {
        return new LibrariesClient(new NSwagClientConfig(null, null), httpClient);
    }
}
