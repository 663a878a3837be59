using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using UiPath.Automation.Plugin.Shell.Satellite.Models;
using UiPath.AutomationGateway.Helper.Clients;
using UiPath.AutomationGateway.Helper.GatewayClient;
using Xunit;

namespace Enterprise.Tests.P181
{
    public class GatewayClientTests
    {
        [Fact]
        public void Endpoint_parameters_fill_optional_and_required_segments_and_a_null_value_drops_its_segment()
        {
            var client = new HttpGatewayClient("http://127.0.0.1:1");

            Assert.Equal("/plugin.workflow/business/inspect/decorator/a7/2",
                client.FillInEndpointParams("/plugin.workflow/business/inspect/decorator/{workflowId?}/{activityId}/{editorIndex:int}",
                    ("workflowId", null), ("activityId", "a7"), ("editorIndex:int", "2")));
            Assert.Equal("/plugin.workflow/business/inspect/commonscenarios/w1/a7/0",
                client.FillInEndpointParams("/plugin.workflow/business/inspect/commonscenarios/{workflowId}/{parentId}/{index:int}",
                    ("workflowId", "w1"), ("parentId", "a7"), ("index:int", "0")));
            Assert.Equal("/simple/shell/inspect/studio", client.ToSimpleMode(client.ToSimpleMode("/shell/inspect/studio")));
        }

        [Fact]
        public async Task Simple_calls_go_under_the_simple_prefix_full_calls_keep_the_duration_and_a_body_makes_a_post()
        {
            using var gateway = new FakeGateway()
                .Answer("/simple/shell/project/open", "{\"Profile\":\"Business\",\"IsBusy\":false,\"CurrentProject\":{\"Name\":\"P\",\"Path\":\"/p\"}}")
                .Answer("/shell/inspect/studio", "{\"Duration\":42,\"Result\":{\"IsBusy\":true}}");
            var client = new HttpGatewayClient(gateway.Url);

            var opened = await client.GetSimpleResultAsync<StudioStateDescription>("/shell/project/open", "/p");
            var state = await client.GetFullResultAsync<StudioStateDescription>("/shell/inspect/studio");

            Assert.Equal("/p", opened.CurrentProject.Path);
            Assert.Equal((42L, true), (state.Duration, state.Result.IsBusy));
            Assert.Equal(new[] { "POST /simple/shell/project/open /p", "GET /shell/inspect/studio" }, gateway.Requests.ToArray());
        }

        [Fact]
        public void A_gateway_that_does_not_answer_surfaces_the_http_error_itself()
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}";
            port.Stop();

            Assert.Throws<HttpRequestException>(() => new SimpleShellClient(new HttpGatewayClient(url)).GetState());
        }
    }
}
