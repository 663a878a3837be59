using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp;
using Abp.RealTime;
using Microsoft.Extensions.Configuration;
using StackExchange.Redis;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Communication;
using UiPath.Orchestrator.Redis.RealTime;
using Xunit;

namespace Enterprise.Tests.P411;

/// <summary>
/// The online-client manager over the Redis server on 127.0.0.1:6379; each test uses its own
/// connection ids and user, and removes what it added.
/// </summary>
public class RedisOnlineClientManagerTests : IAsyncLifetime
{
    private readonly int _tenantId = Random.Shared.Next(100000, int.MaxValue);
    private readonly List<string> _connectionIds = new();
    private ConnectionMultiplexer _redis;
    private RedisOnlineClientManager _manager;

    public async Task InitializeAsync()
    {
        _redis = await ConnectionMultiplexer.ConnectAsync("127.0.0.1:6379");
        var settings = new ConfigurationSettingsProvider(new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["appSettings:LoadBalancer.Redis.ExpireOnlineClientKeyDays"] = "2" })
            .Build());
        _manager = new RedisOnlineClientManager(new RedisConnector(_redis), settings);
    }

    public async Task DisposeAsync()
    {
        var database = _redis.GetDatabase();
        foreach (var connectionId in _connectionIds)
        {
            await database.HashDeleteAsync("Online::Connections", connectionId);
        }
        await database.KeyDeleteAsync($"Online::Users:{new UserIdentifier(_tenantId, 7).ToUserIdentifierString()}");
        _redis.Dispose();
    }

    private OnlineClient NewClient(long? userId)
    {
        var client = new OnlineClient(Guid.NewGuid().ToString("N"), "10.0.0.1", _tenantId, userId);
        _connectionIds.Add(client.ConnectionId);
        return client;
    }

    [Fact]
    public async Task A_UsersFirstConnectionAndLastDisconnection_RaiseTheUserEvents_AndTheSetExpires()
    {
        var events = new List<string>();
        _manager.ClientConnected += (_, e) => events.Add("client+ " + e.Client.ConnectionId);
        _manager.ClientDisconnected += (_, e) => events.Add("client- " + e.Client.ConnectionId);
        _manager.UserConnected += (_, e) => events.Add("user+ " + e.User.UserId);
        _manager.UserDisconnected += (_, e) => events.Add("user- " + e.User.UserId);
        var first = NewClient(7);
        var second = NewClient(7);

        await _manager.AddAsync(first);
        _manager.Add(second);

        Assert.Equal(new[] { "client+ " + first.ConnectionId, "user+ 7", "client+ " + second.ConnectionId }, events);
        var ttl = await _redis.GetDatabase().KeyTimeToLiveAsync("Online::Users:" + new UserIdentifier(_tenantId, 7).ToUserIdentifierString());
        Assert.InRange(ttl.Value, TimeSpan.FromDays(2) - TimeSpan.FromMinutes(1), TimeSpan.FromDays(2));
        Assert.Equal(new[] { first.ConnectionId, second.ConnectionId }.OrderBy(x => x),
            (await _manager.GetAllByUserIdAsync(new UserIdentifier(_tenantId, 7))).Select(c => c.ConnectionId).OrderBy(x => x));

        events.Clear();
        Assert.True(_manager.Remove(first.ConnectionId));
        Assert.True(await _manager.RemoveAsync(second.ConnectionId));
        Assert.False(_manager.Remove(second.ConnectionId));

        Assert.Equal(new[] { "client- " + first.ConnectionId, "user- 7", "client- " + second.ConnectionId }, events);
        Assert.Empty(_manager.GetAllByUserId(new UserIdentifier(_tenantId, 7)));
    }

    [Fact]
    public async Task AStoredClient_ComesBackFromItsJson_AndAnAnonymousOneRaisesNoUserEvent()
    {
        var userEvents = 0;
        _manager.UserConnected += (_, _) => userEvents++;
        var client = NewClient(null);
        client["Device"] = "robot";

        _manager.Add(client);
        var read = await _manager.GetByConnectionIdOrNullAsync(client.ConnectionId);

        Assert.Equal(0, userEvents);
        Assert.IsType<OnlineClient>(read);
        Assert.Equal(("10.0.0.1", _tenantId, (long?)null, "robot"), (read.IpAddress, read.TenantId.Value, read.UserId, read["Device"].ToString()));
        Assert.Null(_manager.GetByConnectionIdOrNull("no-such-connection"));
    }

    [Fact]
    public void ListedClients_AreReadLazily_AndARemovedOneFallsBackToDefaults()
    {
        var client = NewClient(null);
        _manager.Add(client);

        var listed = _manager.GetAllClients().Single(c => c.ConnectionId == client.ConnectionId);
        _manager.Remove(client.ConnectionId);

        Assert.IsType<OnlineClientLazyWrapper>(listed);
        Assert.Null(listed.IpAddress);
        Assert.Null(listed.TenantId);
        Assert.Empty(listed.Properties);
        Assert.Null(listed["anything"]);
    }
}
