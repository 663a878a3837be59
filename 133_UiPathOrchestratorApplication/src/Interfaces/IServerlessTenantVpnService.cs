/*
 * Contract for the tenant's serverless VPN gateway: reading its CIDR status, and enabling or
 * disabling it, each returning a status DTO.
 */
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Model.Serverless;

namespace UiPath.Orchestrator.Application.Interfaces;

public interface IServerlessTenantVpnService
{
    Task<ServerlessVpnGatewayCidrStatusDto> GetVpnStatusAsync();
    Task<ServerlessVpnGatewayStatusDto> EnableVpnAsync(ServerlessVpnSettingsDto settings);
    Task<ServerlessVpnGatewayStatusDto> DisableVpnAsync();
}
