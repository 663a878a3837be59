using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.RemoteAgent.Packager.Models;
using UiPath.RemoteAgent.Packager.Services;
using Xunit;

namespace Enterprise.Tests.P030;

/// <summary>
/// The later agent's packager executor base: log lines and completion go out as notifications
/// numbered from one counter; a stop without a result completes the job with code 50.
/// </summary>
public class PackagerExecutorProxyTests
{
    private sealed class Executor : PackagerExecutorProxy
    {
        protected override string PackagerExecutableName => "packer";
        protected override string ExecutableFilePath => "packer";
        public override Task StartAsync(StartPackagerOptions startOptions, CancellationToken cancellationToken) => Task.CompletedTask;
        protected override string GetPackagerArgs(StartPackagerOptions args) => string.Empty;
        protected override string GetPackagerPath() => string.Empty;
    }

    [Fact]
    public async Task StopWithoutResultCompletesWithCode50AfterTheLogLines()
    {
        var executor = new Executor();
        var seen = new List<string>();
        executor.LogReceived += (_, n) => { seen.Add($"{n.Index}:log:{n.Argument.Message}"); return Task.CompletedTask; };
        executor.ExecutionCompleted += (_, n) => { seen.Add($"{n.Index}:done:{n.Argument.ErrorCode}:{n.Argument.Success}"); return Task.CompletedTask; };

        await executor.LogAsync(new LogReceivedArgs(UiPath.Models.LogLevel.Info, "packing"));
        await executor.StopAsync();

        Assert.Equal(new[] { "0:log:packing", "1:done:50:False" }, seen);
    }
}
