using UiPath.Models.Service;
using UiPath.Service.Api.Configuration;

namespace UiPath.Service.Orchestrator
{
    /// <summary>
    /// The robot's connection to the server: connect with given settings, disconnect with running jobs
    /// handled as asked, and send the logs kept so far.
    /// </summary>
    public interface IOrchestratorController
    {
        Task ConnectToServer(ConnectionInfo connectionInfo, CancellationToken ct);

        Task DisconnectFromServer(RunningJobHandling jobHandling, CancellationToken ct = default);

        Task FlushLogs(CancellationToken ct = default);
    }
}
