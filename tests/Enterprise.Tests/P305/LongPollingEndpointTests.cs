using System;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.AspNetCore.TestHost;
using UiPath.Orchestrator.Web.SignalR.BackwardsCompatibility;
using Xunit;

namespace Enterprise.Tests.P305
{
    /// <summary>
    /// The long-polling endpoint of one server, over the in-process message bus.
    /// </summary>
    [Collection(Enterprise.Tests.P248.ProgramHost.Collection)]
    public class LongPollingEndpointTests
    {
        private const string Message = "{\"C\":\"1\",\"M\":[{\"H\":\"SignalrEventHub\",\"M\":\"ROBOT-KEY-1\",\"A\":[{\"id\":\"00000000-0000-0000-0000-000000000000\",\"type\":\"RetrieveConfiguration\"}]}]}";

        private static async Task<(HttpStatusCode, string)> SendAsync(IHost host, HttpRequestMessage request)
        {
            var response = await host.GetTestClient().SendAsync(request);
            return (response.StatusCode, await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task MessagePublishedOnTheServerReachesItsPollingRobot()
        {
            using var host = await CompatibilityServer.StartAsync();
            var client = host.GetTestClient();
            var query = await CompatibilityServer.NegotiateAsync(client);

            Assert.Equal((HttpStatusCode.OK, "{\"C\":\"0\",\"M\":[],\"S\":1}"), await SendAsync(host, CompatibilityServer.Request(HttpMethod.Get, "/connect?" + query)));
            Assert.Equal((HttpStatusCode.OK, "{\"Response\":\"started\"}"), await SendAsync(host, CompatibilityServer.Request(HttpMethod.Get, "/start?" + query)));

            var poll = SendAsync(host, CompatibilityServer.Request(HttpMethod.Get, "/poll?messageId=0&" + query));
            await Task.Delay(100);
            Assert.False(poll.IsCompleted);

            // Topics ignore case, as license keys do.
            await host.Services.GetRequiredService<MessageBus>().PublishAsync("robot-key-1");
            Assert.Equal((HttpStatusCode.OK, Message), await poll.WaitAsync(TimeSpan.FromSeconds(5)));

            // A robot that polls again from an older cursor is answered at once.
            Assert.Equal((HttpStatusCode.OK, Message), await SendAsync(host, CompatibilityServer.Request(HttpMethod.Get, "/poll?messageId=0&" + query)));
        }

        [Fact]
        public async Task PollWithoutMessageKeepsAliveThenAnswersTheCursorAlone()
        {
            using var host = await CompatibilityServer.StartAsync(options: options =>
            {
                options.LongPollingTimeout = TimeSpan.FromSeconds(2);
                options.LongPollingTimeoutDeviation = TimeSpan.Zero;
                options.KeepAliveTimeout = TimeSpan.FromMilliseconds(100);
            });
            var query = await CompatibilityServer.NegotiateAsync(host.GetTestClient());

            var (status, body) = await SendAsync(host, CompatibilityServer.Request(HttpMethod.Get, "/poll?messageId=0&" + query));

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.StartsWith("  ", body);
            Assert.Equal("{\"C\":\"0\",\"M\":[]}", body.TrimStart(' '));
        }

        [Fact]
        public async Task NegotiateNeedsAnAcceptedLicenseKeyAndTheHub()
        {
            using var host = await CompatibilityServer.StartAsync();
            var hub = "connectionData=" + Uri.EscapeDataString(CompatibilityServer.HubData);

            Assert.Equal(HttpStatusCode.Unauthorized, (await SendAsync(host, CompatibilityServer.Request(HttpMethod.Get, "/negotiate?" + hub, licenseKey: null))).Item1);
            Assert.Equal((HttpStatusCode.Unauthorized, "Invalid license key"), await SendAsync(host, CompatibilityServer.Request(HttpMethod.Get, "/negotiate?" + hub, "OTHER")));
            Assert.Equal((HttpStatusCode.BadRequest, "Invalid hub"), await SendAsync(host, CompatibilityServer.Request(HttpMethod.Get, "/negotiate?connectionData=" + Uri.EscapeDataString("[{\"Name\":\"OtherHub\"}]"))));

            // The hub name is also found in other JSON forms, whatever its case.
            var (status, body) = await SendAsync(host, CompatibilityServer.Request(HttpMethod.Get, "/negotiate?clientProtocol=2.1&connectionData=" + Uri.EscapeDataString("[ {\"Name\": \"signalreventhub\"} ]")));
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal("2.0", JsonDocument.Parse(body).RootElement.GetProperty("ProtocolVersion").GetString());
            (_, body) = await SendAsync(host, CompatibilityServer.Request(HttpMethod.Get, "/negotiate?" + hub));
            Assert.Equal("1.2", JsonDocument.Parse(body).RootElement.GetProperty("ProtocolVersion").GetString());
        }

        [Fact]
        public async Task TheProgramAnswersNotSupportedWhileTheFlagIsOff()
        {
            var response = await (await Enterprise.Tests.P248.ProgramHost.ClientAsync()).SendAsync(
                CompatibilityServer.Request(HttpMethod.Get, "/negotiate?connectionData=" + Uri.EscapeDataString(CompatibilityServer.HubData)));

            Assert.Equal((HttpStatusCode.NotFound, "ASP.NET SignalR protocol is not supported"), (response.StatusCode, await response.Content.ReadAsStringAsync()));
        }

        [Fact]
        public async Task CallsNeedLongPollingTheHubAndATokenOfTheirLicenseKey()
        {
            using var host = await CompatibilityServer.StartAsync();
            var query = await CompatibilityServer.NegotiateAsync(host.GetTestClient());

            Assert.Equal((HttpStatusCode.OK, "{\"Response\":\"pong\"}"), await SendAsync(host, CompatibilityServer.Request(HttpMethod.Get, "/ping", licenseKey: null)));
            Assert.Equal((HttpStatusCode.BadRequest, "Unsupported transport"),
                await SendAsync(host, CompatibilityServer.Request(HttpMethod.Get, "/connect?" + query.Replace("longPolling", "webSockets"))));
            Assert.Equal((HttpStatusCode.BadRequest, "Invalid hub"),
                await SendAsync(host, CompatibilityServer.Request(HttpMethod.Get, "/connect?" + query.Replace("SignalrEventHub", "OtherHub"))));
            Assert.Equal((HttpStatusCode.BadRequest, "Invalid connection token or license key header"),
                await SendAsync(host, CompatibilityServer.Request(HttpMethod.Get, "/connect?" + query, "ROBOT-KEY-2")));
            Assert.Equal((HttpStatusCode.BadRequest, "Invalid connection token or license key header"),
                await SendAsync(host, CompatibilityServer.Request(HttpMethod.Get, "/connect?" + query + "AAAA")));
            Assert.Equal((HttpStatusCode.OK, "{\"C\":\"0\",\"M\":[],\"S\":1}"),
                await SendAsync(host, CompatibilityServer.Request(HttpMethod.Get, "/reconnect?" + query, "robot-key-1")));
            Assert.Equal((HttpStatusCode.BadRequest, "MessageId parameter is missing"), await SendAsync(host, CompatibilityServer.Request(HttpMethod.Get, "/poll?" + query)));
            Assert.Equal((HttpStatusCode.NotFound, "Unknown path"), await SendAsync(host, CompatibilityServer.Request(HttpMethod.Get, "/other?" + query)));
        }

        [Fact]
        public async Task SendAcknowledgesTheCallbackIdWithoutRunningTheCall()
        {
            using var host = await CompatibilityServer.StartAsync();
            var query = await CompatibilityServer.NegotiateAsync(host.GetTestClient());
            HttpRequestMessage Send(HttpMethod method, string body)
            {
                var request = CompatibilityServer.Request(method, "/send?" + query);
                request.Content = new StringContent(body);
                return request;
            }

            var data = "data=" + Uri.EscapeDataString("{\"H\":\"signalreventhub\",\"M\":\"Heartbeat\",\"A\":[],\"I\":\"7\"}");
            Assert.Equal((HttpStatusCode.OK, "{\"I\":\"7\"}"), await SendAsync(host, Send(HttpMethod.Post, data)));
            Assert.Equal((HttpStatusCode.MethodNotAllowed, "Method not allowed"), await SendAsync(host, Send(HttpMethod.Get, data)));
            Assert.Equal((HttpStatusCode.BadRequest, "Bad data"), await SendAsync(host, Send(HttpMethod.Post, "{\"I\":\"7\"}")));
            Assert.Equal((HttpStatusCode.BadRequest, "Bad data"), await SendAsync(host, Send(HttpMethod.Post, "data=" + new string('a', 300))));
        }
    }
}
