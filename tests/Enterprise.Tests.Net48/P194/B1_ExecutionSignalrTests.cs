using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Executor.Debugger.Client.SignalR.Services;
using UiPath.NuGet;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Execution.Services;
using UiPath.Studio.Plugin.Workflow.Execution.Signalr.Services;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>
    /// The remote debugging protocol: the adapter that a runner's protocol version gets, the start
    /// command each adapter sends, and how long the designer waits for the runner.
    /// </summary>
    public class B1_ExecutionSignalrTests
    {
        private readonly Mock<ISignalrCommandExecutor> _executor = new Mock<ISignalrCommandExecutor>();
        private readonly List<(ExecutorCommandType Type, ExecutorCommand Command, bool Waited)> _sent = new List<(ExecutorCommandType, ExecutorCommand, bool)>();

        public B1_ExecutionSignalrTests()
        {
            _executor.Setup(e => e.ExecuteWaitResultAsync<Exception>(It.IsAny<ExecutorCommandType>(), It.IsAny<ExecutorCommand>(), It.IsAny<CancellationToken>()))
                     .Callback<ExecutorCommandType, ExecutorCommand, CancellationToken>((t, c, _) => _sent.Add((t, c, true)))
                     .ReturnsAsync((Exception)null);
            _executor.Setup(e => e.ExecuteAsync(It.IsAny<ExecutorCommandType>(), It.IsAny<ExecutorCommand>(), It.IsAny<CancellationToken>()))
                     .Callback<ExecutorCommandType, ExecutorCommand, CancellationToken>((t, c, _) => _sent.Add((t, c, false)))
                     .Returns(Task.CompletedTask);
        }

        private DebugSignalrProtocolAdapterFactory CreateFactory() => new DebugSignalrProtocolAdapterFactory(
            () => new DebugSignalrProtocolAdapterV1(_executor.Object, Mock.Of<IDesignerFindService>(), Mock.Of<IDocumentService>()),
            () => new DebugSignalrProtocolAdapterV2(_executor.Object),
            () => new DebugSignalrProtocolAdapterV21(_executor.Object),
            () => new DebugSignalrProtocolAdapterLatest(_executor.Object));

        [Theory]
        [InlineData("1.0.1", typeof(DebugSignalrProtocolAdapterV1))]
        [InlineData("2.0.0", typeof(DebugSignalrProtocolAdapterV2))]
        [InlineData("2.1", typeof(DebugSignalrProtocolAdapterV21))]
        [InlineData("2.1.0", typeof(DebugSignalrProtocolAdapterLatest))]
        [InlineData("3.0", typeof(DebugSignalrProtocolAdapterLatest))]
        [InlineData("1.0", typeof(DebugSignalrProtocolAdapterLatest))]
        public void A_runner_version_gets_the_adapter_of_exactly_that_version_and_any_other_the_latest(string version, Type adapterType)
        {
            var adapter = CreateFactory().Create(new Version(version));

            Assert.IsType(adapterType, adapter);
        }

        [Fact]
        public async Task The_latest_start_leaves_out_the_compiled_assemblies_and_sends_the_project_ones_relative_to_the_project_and_waits()
        {
            var adapter = CreateFactory().Create(new Version(3, 0));
            var options = new ExecutionStartOptionsSlim
            {
                CompilationFolderPath = "/work/p/.local/compiled",
                JobModel = new JobModelSlim
                {
                    RootProjectDirectory = "/work/p",
                    InstallResult = new InstallPackagesResult(
                        new[] { "/work/p/.local/compiled/Main.dll", "/work/p/lib/a.dll", "/nuget/b/1.0/b.dll" }, null, "/nuget", true),
                    DebugOptions = new JobDebugOptions { GlobalVariablesAssembly = "/work/p/.local/globals.dll" },
                },
            };

            await adapter.ExecuteStartCommandAsync(options);

            var (type, command, waited) = Assert.Single(_sent);
            Assert.Equal(ExecutorCommandType.StartExecution, type);
            Assert.True(waited);
            var job = Assert.IsType<ExecutorCommand<ExecutionStartOptionsSlim>>(command).Argument1.JobModel;
            Assert.Equal(new[] { "lib/a.dll", "/nuget/b/1.0/b.dll" }, job.InstallResult.Assemblies);
            Assert.Equal("/nuget", job.InstallResult.RootDestinationFolder);
            Assert.Equal(".local/globals.dll", job.DebugOptions.GlobalVariablesAssembly);
        }

        [Fact]
        public async Task The_2_0_runner_gets_the_start_options_as_they_are_under_the_old_command_without_a_wait_and_no_command_splitting()
        {
            var adapter = CreateFactory().Create(new Version(2, 0, 0));
            var options = new ExecutionStartOptionsSlim
            {
                CompilationFolderPath = "/work/p/.local/compiled",
                JobModel = new JobModelSlim
                {
                    RootProjectDirectory = "/work/p",
                    InstallResult = new InstallPackagesResult(new[] { "/work/p/.local/compiled/Main.dll" }, null, "/nuget", true),
                },
            };

            await adapter.ExecuteStartCommandAsync(options);

            var (type, command, waited) = Assert.Single(_sent);
            Assert.Equal(ExecutorCommandType.Start, type);
            Assert.False(waited);
            Assert.False(((DebugSignalrProtocolAdapterLatest)adapter).UseCommandSplitting);
            Assert.Same(options, Assert.IsType<ExecutorCommand<ExecutionStartOptionsSlim>>(command).Argument1);
            Assert.Equal(new[] { "/work/p/.local/compiled/Main.dll" }, options.JobModel.InstallResult.Assemblies);
        }

        [Fact]
        public async Task The_1_0_1_runner_gets_the_full_start_options_and_a_step_out_with_no_record_yet_sends_an_empty_pause_rule()
        {
            var adapter = CreateFactory().Create(new Version(1, 0, 1));
            var options = new ExecutionStartOptionsSlim { MasterJobId = Guid.NewGuid(), JobModel = new JobModelSlim { ProjectName = "P" } };

            await adapter.ExecuteStartCommandAsync(options);
            await adapter.ExecuteStepOutCommandAsync();

            Assert.Equal(2, _sent.Count);
            var start = Assert.IsType<ExecutorCommand<ExecutionStartOptions>>(_sent[0].Command).Argument1;
            Assert.Equal(ExecutorCommandType.StartExecution, _sent[0].Type);
            Assert.Equal(options.MasterJobId, start.MasterJobId);
            Assert.Equal("P", start.JobModel.ProjectName);
            Assert.Equal(ExecutorCommandType.StepOut, _sent[1].Type);
            Assert.Null(Assert.IsType<ExecutorCommand<PauseRule>>(_sent[1].Command).Argument1);
        }

        [Theory]
        [InlineData("  ", 40_000)]
        [InlineData("0", 40_000)]
        [InlineData("5", 10_000)]
        [InlineData(" 90 ", 90_000)]
        [InlineData("3600", 1_800_000)]
        public void The_wait_for_the_runner_is_the_variables_seconds_within_10_to_1800_and_40_seconds_when_it_is_unset_or_wrong(string value, int milliseconds)
        {
            Assert.Equal(milliseconds, AgentReadyTimeout.Resolve(value));
        }
    }
}
