using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.Hypervisor.Client;
using UiPath.Hypervisor.Client.Models;
using Xunit;

namespace Enterprise.Tests.P323
{
    /// <summary>
    /// Stands at the end of the client's handler chain: writes down each request that reaches it
    /// (method, unescaped path and query, body) and answers with the current status and content.
    /// </summary>
    internal sealed class HypervisorService : DelegatingHandler
    {
        public string Answer { get; set; } = string.Empty;

        public HttpStatusCode Status { get; set; } = HttpStatusCode.OK;

        public List<string> Requests { get; } = new List<string>();

        public HttpRequestMessage LastRequest { get; private set; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            LastRequest = request;
            string body = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
            Requests.Add(request.Method + " " + Uri.UnescapeDataString(request.RequestUri.PathAndQuery) + (body == null ? string.Empty : " " + body));
            return new HttpResponseMessage(Status) { Content = new StringContent(Answer, Encoding.UTF8, "application/json"), RequestMessage = request };
        }
    }

    public class HypervisorClientTests
    {
        private static readonly Guid Key = new Guid("3f2504e0-4f89-11d3-9a0c-0305e82c3301");

        private static (HypervisorClient, HypervisorService) Connect(ServiceClientCredentials credentials = null)
        {
            var service = new HypervisorService();
            return (new HypervisorClient(new Uri("http://hypervisor.test/api"), credentials, service), service);
        }

        [Fact]
        public async Task MachinePools_ListsReadsEditsAndBeatsThroughTheirPaths()
        {
            var (client, service) = Connect();
            service.Answer = "{\"value\":[{\"Key\":\"" + Key + "\",\"Hosting\":\"System\",\"Provisioning\":\"Manual\",\"SizeGroup\":\"Small\","
                + "\"MaintenanceWindow\":{\"Enabled\":true,\"JobStopStrategy\":\"Kill\",\"Duration\":60}}]}";
            var pools = await client.MachinePools.GetMachinePoolsAsync(filter: "Size eq 'Small'", top: 10, count: true);
            var pool = pools.Value.Single();
            Assert.Equal((Hosting.System, Provisioning.Manual, SizeGroup.Small), (pool.Hosting, pool.Provisioning, pool.SizeGroup));
            Assert.Equal(JobStopStrategy.Kill, pool.MaintenanceWindow.JobStopStrategy);

            service.Answer = "{\"value\":[{\"Key\":\"" + Key + "\",\"State\":\"Running\",\"Features\":[{\"featureType\":\"Rdp\",\"state\":\"Enabled\"}]}]}";
            var machine = (await client.MachinePools.GetMachinesByKeyAsync(Key, select: "Key,State")).Value.Single();
            Assert.Equal(MachineDisplayState.Running, machine.State);
            Assert.Equal(MachineFeatureDisplayState.Enabled, machine.Features.Single().State);

            service.Answer = "{\"Key\":\"" + Key + "\",\"Provisioning\":\"Auto\"}";
            Assert.Equal(Key, (await client.MachinePools.GetMachinePoolByKeyAsync(Key, expand: "Image")).Key);
            service.Answer = "{\"ExistingMachines\":2,\"NewMachine\":3}";
            Assert.Equal(3, (await client.MachinePools.GetRobotUnitByKeyAsync(Key)).NewMachine);
            service.Answer = "{\"MachinePoolKey\":\"" + Key + "\",\"MachineSpecKey\":\"" + Key + "\"}";
            Assert.Equal(Key, (await client.MachinePools.EditPoolByKeyAsync(Key, new MachinePoolsEditPoolParameters())).MachineSpecKey);
            Assert.Equal(Key, (await client.MachinePools.CreateNewPoolAsync(new MachinePoolsCreateNewPoolParameters(
                new MachinePoolCreationRequest { Provisioning = Provisioning.External, SizeGroup = SizeGroup.Medium, Size = "D2" }))).MachinePoolKey);
            service.Answer = "{\"Key\":\"" + Key + "\",\"Alias\":\"m1\",\"State\":\"Provisioning\"}";
            Assert.Equal("m1", (await client.MachinePools.CreateMachineByKeyAsync(Key, new MachinePoolsCreateMachineParameters(new MachineCreationRequest("m1")))).Alias);
            service.Answer = string.Empty;
            await client.MachinePools.HeartbeatByKeyAsync(Key, new MachinePoolsHeartbeatParameters(
                new HeartbeatRequest(new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc), -2, machinesToShutdown: new[] { "m1" })));
            await client.MachinePools.DeleteByKeyAsync(Key);

            Assert.Equal(new[]
            {
                "GET /api/odata/MachinePools?$filter=Size eq 'Small'&$top=10&$count=true",
                $"GET /api/odata/MachinePools({Key})/GetMachines?$select=Key,State",
                $"GET /api/odata/MachinePools({Key})?$expand=Image",
                $"GET /api/odata/MachinePools({Key})/GetRobotUnit",
                $"POST /api/odata/MachinePools({Key})/EditPool {{}}",
                "POST /api/odata/MachinePools/CreateNewPool {\"request\":{\"Hosting\":0,\"Provisioning\":\"External\",\"Size\":\"D2\",\"SizeGroup\":\"Medium\"}}",
                $"POST /api/odata/MachinePools({Key})/CreateMachine {{\"request\":{{\"Alias\":\"m1\"}}}}",
                $"POST /api/odata/MachinePools({Key})/Heartbeat {{\"request\":{{\"Timestamp\":\"2024-05-01T10:00:00Z\",\"MachineCountDelta\":-2,\"MachinesToShutdown\":[\"m1\"]}}}}",
                $"DELETE /api/odata/MachinePools({Key})",
            }, service.Requests);
        }

        [Fact]
        public async Task Machines_ActionsGoToTheMachineAndItsEventsAndSnapshotAreRead()
        {
            var (client, service) = Connect();
            service.Answer = "{\"value\":[{\"EventSeverity\":\"Failure\",\"EventType\":\"ResettedAdminCredentials\",\"InsertedDateTime\":\"2024-05-01T10:00:00Z\"}]}";
            var machineEvent = (await client.Machines.GetMachineEventsByKeyAsync(Key)).Value.Single();
            Assert.Equal((MachineEventSeverity.Failure, MachineEventType.ResettedAdminCredentials), (machineEvent.EventSeverity.Value, machineEvent.EventType.Value));
            Assert.Equal(DateTimeKind.Utc, machineEvent.InsertedDateTime.Value.Kind);

            service.Answer = "{\"Key\":\"" + Key + "\",\"Name\":\"golden\",\"State\":\"Capturing\"}";
            var snapshot = await client.Machines.CaptureSnapshotByKeyAsync(Key, new MachinesCaptureSnapshotParameters(new CaptureOrEditSnapshotRequest("golden")));
            Assert.Equal(SnapshotState.Capturing, snapshot.State);
            service.Answer = "{\"IpAddress\":\"10.0.0.4\"}";
            Assert.Equal("10.0.0.4", (await client.Machines.PublicIpByKeyAsync(Key)).IpAddress);
            service.Answer = "{\"ExistingMachine\":1,\"Multiplier\":2}";
            Assert.Equal(2, (await client.Machines.GetRobotUnitByKeyAsync(Key)).Multiplier);
            service.Answer = string.Empty;
            await client.Machines.SetRdpByKeyAsync(Key, new MachinesSetRdpParameters(new MachineRdpRequest(true, "1.2.3.4")));
            await client.Machines.SetRobotConnectionByKeyAsync(Key);
            await client.Machines.ResetAdminCredByKeyAsync(Key);
            await client.Machines.StartByKeyAsync(Key);
            await client.Machines.StopByKeyAsync(Key);
            await client.Machines.DeleteByKeyAsync(Key);

            Assert.Equal(new[]
            {
                $"GET /api/odata/Machines({Key})/GetMachineEvents",
                $"POST /api/odata/Machines({Key})/CaptureSnapshot {{\"request\":{{\"Name\":\"golden\"}}}}",
                $"GET /api/odata/Machines({Key})/PublicIp",
                $"GET /api/odata/Machines({Key})/GetRobotUnit",
                $"POST /api/odata/Machines({Key})/SetRdp {{\"request\":{{\"Enable\":true,\"SourceIp\":\"1.2.3.4\"}}}}",
                $"POST /api/odata/Machines({Key})/SetRobotConnection",
                $"POST /api/odata/Machines({Key})/ResetAdminCred",
                $"POST /api/odata/Machines({Key})/Start",
                $"POST /api/odata/Machines({Key})/Stop",
                $"DELETE /api/odata/Machines({Key})",
            }, service.Requests);
        }

        [Fact]
        public async Task RobotUnitsAndTenants_ReadPricingUsageAndProvisioningResults()
        {
            var (client, service) = Connect();
            service.Answer = "{\"value\":[{\"Size\":\"Large\",\"Unit\":4}]}";
            Assert.Equal(SizeGroup.Large, (await client.RobotUnit.GetRobotUnitPricingAsync(orderby: "Unit desc")).Value.Single().Size);
            service.Answer = "{\"value\":[{\"Used\":3,\"Reusable\":1}]}";
            Assert.Equal(3, (await client.RobotUnit.GetRobotUnitUsageAsync(top: 10, skip: 20)).Value.Single().Used);

            service.Answer = "{\"TenantId\":\"" + Key + "\",\"Status\":\"Disabled\"}";
            Assert.Equal(TenantProvisioningState.Disabled, (await client.Tenants.EnableOrDisableByKeyAsync(Key, new TenantProvisioningUpdateRequest(status: TenantProvisioningState.Disabled))).Status);
            service.Answer = "{\"TenantId\":\"" + Key + "\",\"Status\":\"Enabled\"}";
            Assert.Equal(TenantProvisioningState.Enabled, (await client.Tenants.RestoreByKeyAsync(Key)).Status);
            service.Answer = "{\"IsHardDelete\":true,\"Status\":\"Deleting\"}";
            var deleted = await client.Tenants.DeleteByKeyAsync(Key, new TenantProvisioningDeleteRequest(callbackUrl: "http://cb", isHardDelete: true));
            Assert.Equal(TenantProvisioningState.Deleting, deleted.Status);

            Assert.Equal(new[]
            {
                "GET /api/odata/RobotUnit/GetRobotUnitPricing?$orderby=Unit desc",
                "GET /api/odata/RobotUnit/GetRobotUnitUsage?$top=10&$skip=20",
                $"POST /api/odata/Tenants({Key})/EnableOrDisable {{\"Status\":\"Disabled\"}}",
                $"POST /api/odata/Tenants({Key})/Restore",
                $"DELETE /api/odata/Tenants({Key}) {{\"CallbackUrl\":\"http://cb\",\"IsHardDelete\":true}}",
            }, service.Requests);
        }

        [Fact]
        public async Task VpnGateways_AndTheirConnections_AreCreatedEditedAndRemoved()
        {
            var (client, service) = Connect();
            service.Answer = "{\"Key\":\"" + Key + "\",\"Name\":\"gw\",\"State\":\"Deploying\",\"Sku\":\"Basic\",\"Connections\":[{\"Name\":\"c1\",\"State\":\"Connected\",\"Internal\":true}]}";
            var gateway = await client.VpnGateways.CreateVpnGatewayAsync(new VpnGatewaysCreateVpnGatewayParameters(
                new VpnGatewayCreationRequest("gw", "10.1.0.0/16", sku: VpnGatewaySku.Basic)));
            Assert.Equal((VpnGatewayState.Deploying, VpnGatewaySku.Basic), (gateway.State, gateway.Sku.Value));
            Assert.True(gateway.Connections.Single().InternalProperty);
            await client.VpnGateways.EditVpnGatewayByKeyAsync(Key, new VpnGatewaysEditVpnGatewayParameters(new VpnGatewayEditRequest(dnsServers: new[] { "10.1.0.5" })));
            await client.VpnGateways.GetVpnGatewayByKeyAsync(Key, select: "Name");
            service.Answer = "{\"value\":[]}";
            Assert.Empty((await client.VpnGateways.GetVpnGatewaysAsync(count: false)).Value);
            service.Answer = "{\"Key\":\"" + Key + "\",\"Name\":\"c1\",\"State\":\"Connected\"}";
            Assert.Equal(VpnGatewayConnectionState.Connected, (await client.VpnGateways.CreateConnectionByKeyAsync(Key, new VpnGatewaysCreateConnectionParameters())).State);
            await client.VpnGatewayConnections.EditConnectionByKeyAsync(Key, new VpnGatewayConnectionsEditConnectionParameters(new VpnGatewayConnectionEditRequest(sharedKey: "s")));
            await client.VpnGatewayConnections.GetVpnGatewayConnectionByKeyAsync(Key);
            service.Answer = string.Empty;
            await client.VpnGatewayConnections.RefreshConnectionByKeyAsync(Key);
            await client.VpnGatewayConnections.DeleteByKeyAsync(Key);
            await client.VpnGateways.RedeployByKeyAsync(Key);
            await client.VpnGateways.DeleteByKeyAsync(Key);

            Assert.Equal(new[]
            {
                "POST /api/odata/VpnGateways/CreateVpnGateway {\"request\":{\"Name\":\"gw\",\"VnetAddressSpace\":\"10.1.0.0/16\",\"Sku\":\"Basic\"}}",
                $"POST /api/odata/VpnGateways({Key})/EditVpnGateway {{\"request\":{{\"DnsServers\":[\"10.1.0.5\"]}}}}",
                $"GET /api/odata/VpnGateways({Key})?$select=Name",
                "GET /api/odata/VpnGateways?$count=false",
                $"POST /api/odata/VpnGateways({Key})/CreateConnection {{}}",
                $"POST /api/odata/VpnGatewayConnections({Key})/EditConnection {{\"request\":{{\"SharedKey\":\"s\"}}}}",
                $"GET /api/odata/VpnGatewayConnections({Key})",
                $"POST /api/odata/VpnGatewayConnections({Key})/RefreshConnection",
                $"DELETE /api/odata/VpnGatewayConnections({Key})",
                $"POST /api/odata/VpnGateways({Key})/Redeploy",
                $"DELETE /api/odata/VpnGateways({Key})",
            }, service.Requests);
        }

        [Fact]
        public async Task FailureStatus_ThrowsErrorExceptionWithTheServiceErrorOrTheRawContent()
        {
            var (client, service) = Connect();
            service.Status = HttpStatusCode.NotFound;
            service.Answer = "{\"message\":\"Pool not found\",\"detail\":\"no such key\",\"timestamp\":\"2024-05-01T10:00:00Z\"}";
            var error = await Assert.ThrowsAsync<ErrorException>(() => client.MachinePools.GetMachinePoolByKeyAsync(Key));
            Assert.Equal(("Pool not found", "no such key"), (error.Body.Message, error.Body.Detail));
            Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc), error.Body.Timestamp);
            Assert.Equal(HttpStatusCode.NotFound, error.Response.StatusCode);

            service.Status = HttpStatusCode.BadGateway;
            service.Answer = "<html>gateway down</html>";
            error = await Assert.ThrowsAsync<ErrorException>(() => client.Machines.StopByKeyAsync(Key));
            Assert.Null(error.Body);
            Assert.Equal("<html>gateway down</html>", error.Response.Content);
            Assert.Equal($"POST /api/odata/Machines({Key})/Stop", service.Requests.Last());
        }

        [Fact]
        public async Task UnreadableAnswer_AndAnEventTypeTheEnumLacks_FailDeserialization()
        {
            var (client, service) = Connect();
            service.Answer = "{\"value\":[{\"EventType\":\"VMExploded\"}]}";
            await Assert.ThrowsAsync<SerializationException>(() => client.Machines.GetMachineEventsByKeyAsync(Key));
            service.Answer = "not json";
            var ex = await Assert.ThrowsAsync<SerializationException>(() => client.Machines.PublicIpByKeyAsync(Key));
            Assert.Equal("not json", ex.Content);
        }

        [Fact]
        public async Task Credentials_SignEveryRequest_AndCustomHeadersAreSent()
        {
            var (client, service) = Connect(new TokenCredentials("token-1"));
            service.Answer = "{\"value\":[]}";
            using (await client.RobotUnit.GetRobotUnitUsageWithHttpMessagesAsync(customHeaders: new Dictionary<string, List<string>> { ["X-Tenant"] = new List<string> { "t1" } }))
            {
            }

            Assert.Equal("Bearer token-1", service.LastRequest.Headers.Authorization.ToString());
            Assert.Equal("t1", service.LastRequest.Headers.GetValues("X-Tenant").Single());
        }
    }
}
