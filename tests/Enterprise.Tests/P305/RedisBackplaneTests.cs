using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using StackExchange.Redis;
using UiPath.Orchestrator.Core.Communication;
using UiPath.Orchestrator.Web.SignalR.BackwardsCompatibility;
using Xunit;

namespace Enterprise.Tests.P305
{
    /// <summary>
    /// Two servers sharing the Redis server on 127.0.0.1:6379 through the Redis message bus.
    /// </summary>
    public class RedisBackplaneTests : IAsyncLifetime
    {
        private const string Channel = "UiPath.NotSignalR";

        private ConnectionMultiplexer _redis;
        private IHost _serverA;
        private IHost _serverB;
        private MessageBus _busA;
        private MessageBus _busB;

        public async Task InitializeAsync()
        {
            _redis = await ConnectionMultiplexer.ConnectAsync("127.0.0.1:6379");
            // Each server has its own connection, as separate machines would.
            _serverA = await CompatibilityServer.StartAsync(new RedisConnector(await ConnectionMultiplexer.ConnectAsync("127.0.0.1:6379")));
            _serverB = await CompatibilityServer.StartAsync(new RedisConnector(await ConnectionMultiplexer.ConnectAsync("127.0.0.1:6379")));
            _busA = _serverA.Services.GetRequiredService<MessageBus>();
            _busB = _serverB.Services.GetRequiredService<MessageBus>();
            await _busA.StartAsync();
            await _busB.StartAsync();
        }

        public async Task DisposeAsync()
        {
            foreach (var server in new[] { _serverA, _serverB })
            {
                await server.StopAsync();
                server.Dispose();
            }
            await _redis.GetDatabase().KeyDeleteAsync(Channel);
            _redis.Dispose();
        }

        private async Task WaitForCursorAsync(MessageBus bus, long messageId)
        {
            for (var i = 0; i < 100 && bus.LastMessageId < messageId; i++)
            {
                await Task.Delay(20);
            }
            Assert.Equal(messageId, bus.LastMessageId);
        }

        [Fact]
        public async Task MessagePublishedOnOneServerReachesThePollOnAnother()
        {
            var clientB = _serverB.GetTestClient();
            var query = await CompatibilityServer.NegotiateAsync(clientB);
            var connect = await (await clientB.SendAsync(CompatibilityServer.Request(HttpMethod.Get, "/connect?" + query))).Content.ReadAsStringAsync();
            var cursor = _busB.LastMessageId;
            Assert.Equal("{\"C\":\"" + cursor + "\",\"M\":[],\"S\":1}", connect);

            var poll = clientB.SendAsync(CompatibilityServer.Request(HttpMethod.Get, "/poll?messageId=" + cursor + "&" + query));
            await Task.Delay(100);
            Assert.False(poll.IsCompleted);

            await _busA.PublishAsync(CompatibilityServer.LicenseKey);

            var response = await poll.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var messageId = _busA.LastMessageId;
            Assert.True(messageId > cursor);
            Assert.Equal("{\"C\":\"" + messageId + "\",\"M\":[{\"H\":\"SignalrEventHub\",\"M\":\"ROBOT-KEY-1\",\"A\":[{\"id\":\"00000000-0000-0000-0000-000000000000\",\"type\":\"RetrieveConfiguration\"}]}]}",
                await response.Content.ReadAsStringAsync());
            Assert.Equal(messageId, _busB.LastMessageId);
        }

        [Fact]
        public async Task LateOrMalformedMessagesNeitherWakeReadersNorMoveTheCursor()
        {
            const string topic = "ROBOT-LATE";
            var cursor = _busB.LastMessageId;
            var read = _busB.ReadAsync(topic, cursor, TimeSpan.FromSeconds(5)).AsTask();

            var publisher = _redis.GetSubscriber();
            foreach (var payload in new[] { "1:" + topic, ":" + topic, "999999999999:", "abc:" + topic })
            {
                await publisher.PublishAsync(RedisChannel.Literal(Channel), payload);
            }
            // The instance's own publish comes after them on the channel, so once it is seen they were too.
            await _busA.PublishAsync("ROBOT-OTHER");
            await WaitForCursorAsync(_busB, _busA.LastMessageId);
            Assert.False(read.IsCompleted);

            await _busA.PublishAsync(topic);
            Assert.Equal(_busA.LastMessageId, await read.WaitAsync(TimeSpan.FromSeconds(5)));
        }
    }
}
