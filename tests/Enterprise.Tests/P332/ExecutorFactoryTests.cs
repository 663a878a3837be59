using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Models;
using UiPath.Service;
using UiPath.Service.Core;
using UiPath.Service.Impl;
using UiPath.Service.Messages;
using UiPath.Shared;
using Xunit;

namespace Enterprise.Tests.P332
{
    public class ExecutorFactoryTests
    {
        private static CoreExecutorFactory Factory() =>
            new CoreExecutorFactory(new ServiceCollection().AddSingleton<IMessageDispatcher>(new MessageDispatcher()).BuildServiceProvider());

        private static JobModel Job(TargetFramework framework, bool studioMaster = false) => new JobModel
        {
            Id = Guid.NewGuid(),
            ProjectName = "Invoice",
            TargetFramework = framework,
            IsStudioMasterJob = studioMaster,
        };

        [Fact]
        public async Task WorkflowJob_RunsTheExecutorAsTheUser_AndEndsWithItsExitCode()
        {
            var job = Job(TargetFramework.Windows);
            var executor = Assert.IsType<WorkflowExecutorProxy>(Factory().Create(new CreateExecutorArgs(job, null, null)));
            Assert.Equal(job.Id, executor.Id);
            Assert.Equal("dotnet", executor.Executable);
            Assert.Contains($"{job.Id} \"Invoice.prf\"", executor.Arguments);

            var ended = new TaskCompletionSource<JobResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            executor.Exited += (_, result) => ended.TrySetResult(result);
            await executor.Start();
            // The executor is not installed beside the tests: dotnet ends with an error code.
            var jobResult = await ended.Task.WaitAsync(TimeSpan.FromSeconds(60));
            Assert.Equal(job.Id, jobResult.JobId);
            Assert.Contains("exit code", jobResult.Error.Message);
        }

        [Fact]
        public void StudioMasterAndFrameworkJobs_GetTheirOwnExecutors()
        {
            var factory = Factory();
            var agent = Assert.IsType<StudioWebAgentProxy>(factory.Create(new CreateExecutorArgs(Job(TargetFramework.Windows, studioMaster: true), null, null)));
            Assert.Equal("dotnet", agent.Executable);

            var legacy = Assert.IsType<WorkflowExecutorProxy>(factory.Create(new CreateExecutorArgs(Job(TargetFramework.Legacy), null, null)));
            Assert.EndsWith("UiPath.Executor.exe", legacy.Executable);
            Assert.IsType<UnattendedUserModeStartHelper>(factory.GetProcessStartHelper(null));
        }
    }
}
