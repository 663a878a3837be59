using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Service.Api;
using UiPath.Service.UserHost;
using Xunit;

namespace Enterprise.Tests.P106
{
    public class ConnectFlowTests
    {
        /// <summary>Answers each request by its address.</summary>
        private sealed class Server : HttpMessageHandler
        {
            public readonly Dictionary<string, Func<HttpResponseMessage>> Routes = new Dictionary<string, Func<HttpResponseMessage>>();

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var response = Routes.TryGetValue(request.RequestUri.AbsoluteUri, out var answer) ? answer() : new HttpResponseMessage(HttpStatusCode.NotFound);
                response.RequestMessage = request;
                return Task.FromResult(response);
            }

            public static HttpResponseMessage Json(string json) => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json, Encoding.UTF8, "application/json") };

            public static HttpResponseMessage Challenge(string authority)
            {
                var response = new HttpResponseMessage(HttpStatusCode.Unauthorized);
                response.Headers.WwwAuthenticate.ParseAdd($"Bearer authorization_uri=\"{authority}\"");
                return response;
            }
        }

        [Fact]
        public async Task OnPremise_TheAuthorityComesFromTheServersRefusalAndOtherAnswersAreNoServer()
        {
            var server = new Server();
            server.Routes["https://orch.example/odata/Settings"] = () => Server.Challenge("https://orch.example/identity");
            var flow = new OnPremiseConnectFlow(new HttpClient(server), new Uri("https://orch.example/"));

            Assert.Equal("https://orch.example/identity", await flow.GetAuthorityServiceUrl());
            Assert.Equal("Default", (await flow.GetTenants()).Single().Name);
            Assert.Equal("https://orch.example/", await flow.GetOrchestratorUrlForTenant(null));

            server.Routes["https://orch.example/odata/Settings"] = () => new HttpResponseMessage(HttpStatusCode.OK);
            var error = await Assert.ThrowsAsync<ArgumentException>(() => flow.GetAuthorityServiceUrl());
            Assert.Equal(UiPath.Service.Core.Properties.Resources.InvalidServiceUrl, error.Message);
        }

        private static Server Cloud()
        {
            var server = new Server();
            server.Routes["https://cloud.example/discovery_"] = () => Server.Challenge("https://cloud.example/identity_");
            return server;
        }

        [Fact]
        public async Task Cloud_IsFoundByItsDiscoveryAndItsPathNamesAccountAndTenant()
        {
            var server = Cloud();
            var flow = await CloudConnectFlow.TryOpenFlow(new HttpClient(server), new Uri("https://cloud.example/acme/prod/"));

            Assert.Equal("https://cloud.example/identity_", await flow.GetAuthorityServiceUrl());
            Assert.Equal("tenantName:acme", flow.LoginExtraParameters["acr_values"]);

            server.Routes["https://cloud.example/discovery_"] = () => new HttpResponseMessage(HttpStatusCode.OK);
            Assert.Null(await CloudConnectFlow.TryOpenFlow(new HttpClient(server), new Uri("https://cloud.example/acme/")));
        }

        [Fact]
        public async Task CloudTenants_TheNamedTenantElseAll()
        {
            var server = new Server();
            server.Routes["https://cloud.example/discovery_"] = () => Server.Json("{\"tenantsUrl\":\"https://cloud.example/tenants\"}");
            server.Routes["https://cloud.example/tenants"] = () => Server.Json("[{\"name\":\"Prod\",\"tenantUrl\":\"https://cloud.example/t/1\"},{\"name\":\"Dev\",\"tenantUrl\":\"https://cloud.example/t/2\"}]");

            var named = new CloudConnectFlow(new HttpClient(server), new Uri("https://cloud.example/acme/prod/"), "a");
            Assert.Equal("https://cloud.example/t/1", (await named.GetTenants()).Single().Id);

            var unknown = new CloudConnectFlow(new HttpClient(server), new Uri("https://cloud.example/acme/qa/"), "a");
            Assert.Equal(2, (await unknown.GetTenants()).Count);
        }

        [Fact]
        public async Task CloudTenantServer_IsItsEnabledOrchestrator()
        {
            var server = new Server();
            server.Routes["https://cloud.example/t/1"] = () => Server.Json("{\"tenantServiceInstances\":[{\"serviceType\":\"orchestrator\",\"status\":\"Enabled\",\"friendlyUrl\":\"https://cloud.example/acme/prod/orchestrator_\"}]}");
            server.Routes["https://cloud.example/t/2"] = () => Server.Json("{\"tenantServiceInstances\":[{\"serviceType\":\"Orchestrator\",\"status\":\"disabled\",\"friendlyUrl\":\"x\"}]}");
            var flow = new CloudConnectFlow(new HttpClient(server), new Uri("https://cloud.example/acme/"), "a");

            Assert.Equal("https://cloud.example/acme/prod/orchestrator_", await flow.GetOrchestratorUrlForTenant(new Tenant("Prod", "https://cloud.example/t/1")));
            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => flow.GetOrchestratorUrlForTenant(new Tenant("Dev", "https://cloud.example/t/2")));
            Assert.Equal(string.Format(UiPath.Service.Core.Properties.Resources.InteractiveCloud_DisabledTenant, "Dev"), error.Message);
        }

        [Fact]
        public async Task InteractiveConnect_WithoutConnectionSettingsIsDisabled()
        {
            var flow = new InteractiveConnectFlow(new ServiceCollection().BuildServiceProvider());

            Assert.False(await flow.IsEnabled());
            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => flow.GetTenants());
            Assert.Equal(UiPath.Service.Core.Properties.Resources.InteractiveConnectNotSupported, error.Message);
        }
    }
}
