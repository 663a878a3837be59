using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Executor.Debugger.Client.SignalR.Services;
using Xunit;

namespace Enterprise.Tests.P157
{
    public class SignalrCommandExecutorTests
    {
        private class RecordingConnection : IDebugHubConnection
        {
            public List<(ExecutorCommandType Type, ExecutorCommand Command)> Sent { get; } = new();
            public bool UseCommandSplitting { get; set; }
            public IDebugHubClient HubClient { get; set; }
            public Task ConnectAsync(string hubUrl, CancellationToken cancellationToken = default) => Task.CompletedTask;
            public Task DisconnectAsync() => Task.CompletedTask;

            public Task SendCommandAsync(ExecutorCommandType commandType, ExecutorCommand command = null, CancellationToken cancellationToken = default)
            {
                Sent.Add((commandType, command));
                return Task.CompletedTask;
            }
        }

        [Fact]
        public async Task CancelCommandsEndsTheWaitsAndEachCommandGetsItsOwnId()
        {
            var connection = new RecordingConnection();
            var executor = new SignalrCommandExecutor(connection);
            var first = executor.ExecuteWaitResultAsync<Exception>(ExecutorCommandType.Break, new ExecutorCommand());
            var second = executor.ExecuteWaitResultAsync<Exception>(ExecutorCommandType.StepOver, new ExecutorCommand());

            executor.CancelCommands();

            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => first);
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => second);
            Assert.Equal(new[] { 1, 2 }, connection.Sent.ConvertAll(s => s.Command.Id));
        }

        [Fact]
        public async Task ForwardedExceptionIsSentBackOnlyWhenTheCommandHasAnId()
        {
            var connection = new RecordingConnection();
            var executor = new SignalrCommandExecutor(connection);

            await Assert.ThrowsAsync<InvalidOperationException>(() =>
                executor.ExecuteForwardExceptionAsync(ExecutorCommandType.SetBreakpoints, (int?)null, () => throw new InvalidOperationException("bad")));
            Assert.Empty(connection.Sent);

            await executor.ExecuteForwardExceptionAsync(ExecutorCommandType.SetBreakpoints, JsonConvert.SerializeObject(new ExecutorCommand { Id = 5 }),
                () => throw new InvalidOperationException("bad"));
            var (type, command) = Assert.Single(connection.Sent);
            Assert.Equal(ExecutorCommandType.SetBreakpoints, type);
            var reply = Assert.IsType<ExecutorCommand<Exception>>(command);
            Assert.Equal(5, reply.Id);
            Assert.Equal("bad", reply.Argument1.Message);
        }
    }
}
