using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Castle.Core.Logging;
using Microsoft.Extensions.Options;
using StackExchange.Redis;
using UiPath.Orchestrator.Application.Caching;
using UiPath.Orchestrator.Application.Options;
using UiPath.Orchestrator.Core.Communication;
using UiPath.Orchestrator.Core.Model.Commands;
using UiPath.Orchestrator.DataContracts;
using Xunit;

namespace Enterprise.Tests.P133;

/// <summary>
/// The heartbeat command cache over its Redis store, on the Redis server at 127.0.0.1:6379; each
/// test takes a tenant id of its own.
/// </summary>
public class HeartbeatCommandCacheTests
{
    private static readonly Lazy<ConnectionMultiplexer> Redis = new(() => ConnectionMultiplexer.Connect("127.0.0.1:6379"));

    private static HeartbeatCommandCache Cache(TimeSpan expiration) => new HeartbeatCommandCache(
        new HeartbeatCommandRedisCache(new RedisConnector(Redis.Value)),
        Options.Create(new HeartbeatCacheOptions { CommandExpiration = expiration }),
        NullLogger.Instance);

    private static int NewTenant() => Random.Shared.Next(100_000, int.MaxValue);

    private static RobotCommand Command() => new RobotCommand
    {
        RobotKey = "r1",
        RobotName = "Robot 1",
        RobotType = RobotType.Unattended,
        Username = @"corp\bot",
        MachineId = 4,
        HasLicense = true,
        ExecutionSettings = new Dictionary<string, object> { ["TracingLevel"] = "Verbose" },
        Data = new NoneCommand(),
    };

    [Fact]
    public async Task A_robot_s_answer_is_cached_per_tenant_and_comes_back_without_its_payload()
    {
        var cache = Cache(TimeSpan.FromMinutes(10));
        var tenant = NewTenant();
        await cache.SetAsync("r1", "HOST-1", Command(), RobotState.Busy, tenant);

        var cached = await cache.GetOrDefaultAsync("r1", tenant);

        Assert.Equal((RobotState.Busy, "HOST-1"), (cached.RobotState, cached.HostMachineName));
        Assert.Equal(("r1", "Robot 1", RobotType.Unattended, @"corp\bot", 4L, true), (cached.RobotCommand.RobotKey, cached.RobotCommand.RobotName, cached.RobotCommand.RobotType, cached.RobotCommand.Username, cached.RobotCommand.MachineId.Value, cached.RobotCommand.HasLicense));
        Assert.Equal("Verbose", cached.RobotCommand.ExecutionSettings["TracingLevel"].ToString());
        Assert.IsType<NoneCommand>(cached.RobotCommand.Data);
        Assert.Null(await cache.GetOrDefaultAsync("r1", tenant + 1));

        await cache.ClearAsync(tenant);
        Assert.Null(await cache.GetOrDefaultAsync("r1", tenant));
    }

    [Fact]
    public async Task An_expired_answer_is_dropped_on_read_and_a_zero_expiration_turns_the_cache_off()
    {
        var tenant = NewTenant();
        await Cache(TimeSpan.FromMilliseconds(20)).SetAsync("r1", "HOST-1", Command(), RobotState.Available, tenant);
        await Task.Delay(100);

        Assert.Null(await Cache(TimeSpan.FromMinutes(10)).GetOrDefaultAsync("r1", tenant));
        Assert.False(await Redis.Value.GetDatabase().HashExistsAsync($"HeartbeatCommands-{tenant}", "r1"));

        var off = Cache(TimeSpan.Zero);
        await off.SetAsync("r2", "HOST-1", Command(), RobotState.Available, tenant);
        Assert.False(await Redis.Value.GetDatabase().HashExistsAsync($"HeartbeatCommands-{tenant}", "r2"));
        await Cache(TimeSpan.FromMinutes(10)).SetAsync("r2", "HOST-1", Command(), RobotState.Available, tenant);
        Assert.Null(await off.GetOrDefaultAsync("r2", tenant));
        await off.ClearAsync(tenant);
    }
}
