/*
 * Makes tenant-scoped calls to the serverless control plane for the VPN gateway. Each method gets
 * a client for the session's tenant, passes the current token from UiCancellationTokenProvider,
 * and returns the control plane's DTO. Reading the status never throws: errors are logged and
 * reported as VpnDisabled. Enabling and disabling turn HTTP 400 and 409 responses into specific
 * business exceptions, and everything else into a logged UnknownError bad request.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Abp.Runtime.Session;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Model.Serverless;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Orchestrator.Core.Serverless;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Application.Services;

public class ServerlessTenantVpnService : UiPathAppServiceBase, IServerlessTenantVpnService
{
    private readonly IServerlessControlPlaneClientFactory _clientFactory;

    public ServerlessTenantVpnService(IServerlessControlPlaneClientFactory clientFactory)
    {
        _clientFactory = clientFactory;
    }

    public async Task<ServerlessVpnGatewayCidrStatusDto> GetVpnStatusAsync()
    {
        try
        {
            var serverlessClient = await _clientFactory.GetClientAsync(Session.GetTenantId());
            return await serverlessClient.GetServerlessVpnStatusAsync(UiCancellationTokenProvider.Current);
        }
        catch (Exception e)
        {
            Logger.Error("Couldn't get VPN status from serverless control plane", e);
            // Any failure, including creating the client, yields this status, so callers get a
            // result even when the control plane cannot be reached.
            return new ServerlessVpnGatewayCidrStatusDto { Status = ServerlessTenantVpnState.VpnDisabled };
        }
    }

    public async Task<ServerlessVpnGatewayStatusDto> EnableVpnAsync(ServerlessVpnSettingsDto settings)
    {
        try
        {
            var serverlessClient = await _clientFactory.GetClientAsync(Session.GetTenantId());
            // Mapping happens inside the try, so a mapping failure reaches the general catch and
            // becomes UnknownError.
            var attachRequest = Mapper.Map<ServerlessVpnAttachSettingsDto>(settings);

            return await serverlessClient.StartVpnAttachAsync(attachRequest, UiCancellationTokenProvider.Current);
        }
        catch (HttpRequestException httpEx) when (httpEx.StatusCode is not null)
        {
            // 400 is reported as an invalid CIDR and 409 as a state conflict; other codes fall
            // through to logging and UnknownError. Exceptions thrown inside this catch are not
            // caught by the next catch clause, which only covers the try block.
            switch (httpEx.StatusCode)
            {
                case HttpStatusCode.BadRequest:
                    throw new BadRequestException(ErrorCode.ServerlessVPNInvalidCidr, "ServerlessVPNInvalidCidr");
                case HttpStatusCode.Conflict:
                    throw new BusinessConflictException(ErrorCode.ServerlessVPNStateNotDetached, "ServerlessVPNStateNotDetached");
            }

            Logger.Error("Couldn't upsert VPN settings to serverless control plane", httpEx);
            throw new BadRequestException(ErrorCode.UnknownError, "UnknownError");
        }
        catch (Exception e)
        {
            Logger.Error("Couldn't upsert VPN settings to serverless control plane", e);
            throw new BadRequestException(ErrorCode.UnknownError, "UnknownError");
        }
    }

    public async Task<ServerlessVpnGatewayStatusDto> DisableVpnAsync()
    {
        try
        {
            var serverlessClient = await _clientFactory.GetClientAsync(Session.GetTenantId());
            return await serverlessClient.DisableVpnAsync(UiCancellationTokenProvider.Current);
        }
        catch (HttpRequestException httpEx) when (httpEx.StatusCode is not null)
        {
            // For disabling, 400 maps to a VPN-not-found error and 409 to a business conflict; any
            // other status code is logged and becomes UnknownError.
            switch (httpEx.StatusCode)
            {
                case HttpStatusCode.BadRequest:
                    throw new BadRequestException(ErrorCode.ServerlessVPNNotFound, "ServerlessVPNNotFound");
                case HttpStatusCode.Conflict:
                    throw new BusinessConflictException(ErrorCode.ServerlessVPNStateNotDetached, "ServerlessVPNStateNotAttached");
            }

            Logger.Error("Couldn't delete VPN from serverless control plane", httpEx);
            throw new BadRequestException(ErrorCode.UnknownError, "UnknownError");
        }
        catch (Exception e)
        {
            Logger.Error("Couldn't delete VPN from serverless control plane", e);
            throw new BadRequestException(ErrorCode.UnknownError, "UnknownError");
        }
    }
}
