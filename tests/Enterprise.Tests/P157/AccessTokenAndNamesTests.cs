using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Executor.Debugger.Client.SignalR.Services;
using UiPath.Executor.Debugger.Client.Utils;
using UiPath.Service.Api;
using Xunit;

namespace Enterprise.Tests.P157
{
    public class AccessTokenAndNamesTests
    {
        private class AgentOperations : IStudioAgentOperations
        {
            public List<GetAccessTokenStudioArgs> Requests { get; } = new();

            public Task<string> GetAccessToken(GetAccessTokenStudioArgs args, CancellationToken cancellationToken = default)
            {
                Requests.Add(args);
                return Task.FromResult("token" + Requests.Count);
            }

            public Task<SignalRConnectionSettings> GetSignalRConnectionSettings(ClientProcessMessage message, CancellationToken cancellationToken = default) =>
                throw new NotSupportedException();

            public Task<ServiceFeed[]> GetActivityFeeds(StudioAgentMessage message, CancellationToken cancellationToken = default) =>
                throw new NotSupportedException();
        }

        [Fact]
        public async Task TokenIsFetchedOnFirstUseAndOnRefreshOnly()
        {
            var operations = new AgentOperations();
            var provider = new AccessTokenProvider(operations);

            Assert.Equal("token1", await provider.GetTokenAsync(false));
            Assert.Equal("token1", await provider.GetTokenAsync(false));
            Assert.Equal("token2", await provider.GetTokenAsync(true));

            Assert.All(operations.Requests, r => Assert.True(r.Refresh));
            Assert.All(operations.Requests, r => Assert.Equal("Orchestrator DataService", r.Scope));
            Assert.Equal(2, operations.Requests.Count);
        }

        [Fact]
        public void NameResolverMapsEachCommandTypeBothWays()
        {
            var resolver = new ExecutorCommandNameResolver();

            Assert.Equal(Enum.GetNames(typeof(ExecutorCommandType)), resolver.GetCommandNames().ToArray());
            Assert.Equal("PartialCommand", resolver.PartialCommand);
            Assert.Equal("Stop", resolver.GetCommandName(resolver.GetCommandId("Stop")));
            Assert.Null(resolver.GetCommandId("NoSuchCommand"));
            Assert.Null(resolver.GetCommandName(null));
        }

        [Fact]
        public async Task WaitWithTimeoutThrowsOrFlagsTheTimeoutAndHonoursCancellation()
        {
            var never = new TaskCompletionSource<string>().Task;

            Assert.Equal("done", await Task.FromResult("done").WaitWithTimeoutAsync(1000));
            await Assert.ThrowsAsync<TimeoutException>(() => never.WaitWithTimeoutAsync(20));
            Assert.Equal((null, true), await never.TryWaitWithTimeoutAsync(20));
            using var cancellation = new CancellationTokenSource(20);
            await Assert.ThrowsAsync<OperationCanceledException>(() => never.WaitWithTimeoutAsync(10_000, cancellation.Token));
        }
    }
}
