using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using AutoMapper;
using Enterprise.Tests.P007;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Application.Services;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Model.Serverless;
using UiPath.Orchestrator.Core.Serverless;
using UiPath.Orchestrator.Resources.Enums;
using Xunit;

namespace Enterprise.Tests.P133;

public class ServerlessTenantVpnServiceTests
{
    private static ServerlessTenantVpnService Service(Func<Castle.DynamicProxy.IInvocation, object> controlPlane, Action<int> tenantSeen = null)
    {
        var client = Proxy.Of<IServerlessControlPlaneClient>(controlPlane);
        return new ServerlessTenantVpnService(Proxy.Of<IServerlessControlPlaneClientFactory>(call =>
        {
            tenantSeen?.Invoke((int)call.Arguments[0]);
            return Task.FromResult(client);
        }))
        {
            Session = Proxy.Of<IUiSession>(call => call.Method.Name == "get_TenantId" ? (int?)4 : null),
            Logger = Proxy.Of<UiPath.Orchestrator.Core.Logging.IUiPathLogger>(_ => null),
            Mapper = new MapperConfiguration(cfg => cfg.CreateMap<ServerlessVpnSettingsDto, ServerlessVpnAttachSettingsDto>()).CreateMapper(),
        };
    }

    [Fact]
    public async Task Enabling_sends_the_tenant_s_range_to_the_control_plane_and_its_refusals_become_the_service_s_errors()
    {
        ServerlessVpnAttachSettingsDto sent = null;
        var tenant = 0;
        var attached = await Service(call =>
        {
            sent = (ServerlessVpnAttachSettingsDto)call.Arguments[0];
            return Task.FromResult(new ServerlessVpnGatewayStatusDto { Status = ServerlessTenantVpnState.Attaching });
        }, t => tenant = t).EnableVpnAsync(new ServerlessVpnSettingsDto { Cidr = "10.0.0.0/24" });
        Assert.Equal((ServerlessTenantVpnState.Attaching, "10.0.0.0/24", 4), (attached.Status, sent.Cidr, tenant));

        Task<ServerlessVpnGatewayStatusDto> Failing(HttpStatusCode? status) =>
            Task.FromException<ServerlessVpnGatewayStatusDto>(new HttpRequestException("refused", null, status));
        Assert.Equal(ErrorCode.ServerlessVPNInvalidCidr, (await Assert.ThrowsAsync<BadRequestException>(() => Service(_ => Failing(HttpStatusCode.BadRequest)).EnableVpnAsync(new ServerlessVpnSettingsDto()))).Code);
        Assert.Equal(ErrorCode.ServerlessVPNStateNotDetached, (await Assert.ThrowsAsync<BusinessConflictException>(() => Service(_ => Failing(HttpStatusCode.Conflict)).DisableVpnAsync())).Code);
        Assert.Equal(ErrorCode.ServerlessVPNNotFound, (await Assert.ThrowsAsync<BadRequestException>(() => Service(_ => Failing(HttpStatusCode.BadRequest)).DisableVpnAsync())).Code);
        Assert.Equal(ErrorCode.UnknownError, (await Assert.ThrowsAsync<BadRequestException>(() => Service(_ => Failing(HttpStatusCode.InternalServerError)).DisableVpnAsync())).Code);
    }

    [Fact]
    public async Task A_status_that_cannot_be_read_is_reported_as_disabled()
    {
        var status = await Service(_ => Task.FromException<ServerlessVpnGatewayCidrStatusDto>(new HttpRequestException("down"))).GetVpnStatusAsync();
        Assert.Equal(ServerlessTenantVpnState.VpnDisabled, status.Status);

        var attached = await Service(_ => Task.FromResult(new ServerlessVpnGatewayCidrStatusDto { Status = ServerlessTenantVpnState.Attached, Cidr = "10.1.0.0/16" })).GetVpnStatusAsync();
        Assert.Equal("10.1.0.0/16", attached.Cidr);
    }
}
