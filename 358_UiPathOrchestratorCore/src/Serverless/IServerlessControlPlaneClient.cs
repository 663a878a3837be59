using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Model.Serverless;

namespace UiPath.Orchestrator.Core.Serverless
{
    /// <summary>
    /// A tenant's client of the serverless control plane (the service that runs serverless robots);
    /// the host hands in its factory.
    /// </summary>
    public interface IServerlessControlPlaneClient
    {
        Task<ServerlessVpnGatewayCidrStatusDto> GetServerlessVpnStatusAsync(CancellationToken cancellationToken);

        Task<ServerlessVpnGatewayStatusDto> StartVpnAttachAsync(ServerlessVpnAttachSettingsDto settings, CancellationToken cancellationToken);

        Task<ServerlessVpnGatewayStatusDto> DisableVpnAsync(CancellationToken cancellationToken);
    }

    public interface IServerlessControlPlaneClientFactory
    {
        Task<IServerlessControlPlaneClient> GetClientAsync(int tenantId);
    }
}
