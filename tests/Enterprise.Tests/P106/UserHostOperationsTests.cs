using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.CoreIpc;
using UiPath.Models;
using UiPath.Oidc;
using UiPath.Robot.Api;
using UiPath.Service.Api;
using UiPath.Service.Core;
using UiPath.Service.Orchestrator.Core;
using UiPath.Service.Orchestrator.Interfaces;
using UiPath.Service.UserHost;
using Xunit;

namespace Enterprise.Tests.P106
{
    public class UserHostOperationsTests
    {
        [Fact]
        public async Task StudioRunJob_RunsTheJobThroughTheServiceAndReturnsItsOutput()
        {
            var service = new FakeAttendedService { SessionValue = { StudioNotifyServer = false } };
            var studio = new StudioOperations(service);
            var job = new JobModel { Id = Guid.NewGuid(), ProjectName = "P" };

            var result = await studio.RunJob(new RunJobArgs { JobModel = job, FromStudio = true });

            Assert.Equal(CompletedStatus.Successful, result.Status);
            Assert.Equal("{\"out\":1}", result.SerializedOutput);
            Assert.Null(result.Exception);
            Assert.False(Assert.Single(service.Started).NotifyServer);
        }

        [Fact]
        public async Task StudioRunJob_AFaultedJobComesBackWithItsError()
        {
            var service = new FakeAttendedService { Ending = job => new JobResult { JobId = job.Id, Error = new InvalidOperationException("boom") } };
            var result = await new StudioOperations(service).RunJob(new RunJobArgs { JobModel = new JobModel { Id = Guid.NewGuid() } });

            Assert.Equal(CompletedStatus.Faulted, result.Status);
            Assert.Contains("boom", result.Exception);
            Assert.True(service.Started.Single().NotifyServer);
        }

        [Fact]
        public async Task StudioStopJob_CancelsTheRunAndTheServiceIsAskedToStop()
        {
            var service = new FakeAttendedService { Ending = _ => null };
            var studio = new StudioOperations(service);
            var job = new JobModel { Id = Guid.NewGuid() };

            var run = studio.RunJob(new RunJobArgs { JobModel = job });
            while (!service.Started.Any())
                await Task.Delay(10);
            await Task.Delay(100);
            await studio.StopJob(job.Id);
            var result = await run.WaitAsync(TimeSpan.FromSeconds(10));

            Assert.Equal(CompletedStatus.Canceled, result.Status);
            Assert.Equal(job.Id, Assert.Single(service.Stopped));
        }

        [Fact]
        public async Task GetRobotInfo_WithoutALocalLicenceTellsTheLicenceError()
        {
            var service = new FakeAttendedService { SessionError = new RemoteException("no licence", typeof(NoLocalLicenseException).FullName) };

            var info = await new StudioOperations(service).GetRobotInfo(new ClientProcessMessage());

            Assert.True(info.OrchestratorMandatesLocalLicense);
            Assert.Equal("no licence", info.LicenseException.Message);
        }

        [Fact]
        public async Task GetRobotInfo_ConnectedTellsTheSession()
        {
            var service = new FakeAttendedService { SessionValue = { IsExternalLicensed = true, RobotType = RobotType.Attended } };

            var info = await new StudioOperations(service).GetRobotInfoCore(new ClientProcessMessage(), default);

            Assert.False(info.Offline);
            Assert.True(info.OrchestratorMandatesLocalLicense);
            Assert.Equal(RobotType.Attended, info.RobotType);
        }

        [Fact]
        public async Task AgentStartJob_BuildsTheJobOfTheProcess()
        {
            var service = new FakeAttendedService { Processes = { FakeAttendedService.Process("k1") } };
            var agent = new AgentOperations(service, new ProjectCache());

            var data = await agent.StartAgentJob(new StartJobParameters("k1") { Arguments = new Dictionary<string, object> { ["a"] = 2 } });

            var job = Assert.Single(service.Started);
            Assert.Equal(job.Id, data.Identifier);
            Assert.Equal("k1 name", data.DisplayName);
            Assert.Equal(JobSource.Agent, job.InitiatedBy);
            Assert.Equal("k1.pkg", job.WorkflowFile.PackageId);
            Assert.Equal("Shared", job.FolderPath);
            Assert.Equal(2, job.InputArguments["a"]);
        }

        [Fact]
        public async Task AgentInstallProcess_InstallsThroughTheService()
        {
            var service = new FakeAttendedService { Processes = { FakeAttendedService.Process("k1") } };

            Assert.True(await new AgentOperations(service, new ProjectCache()).InstallProcess(new InstallProcessParameters("k1"), default));
            Assert.Equal("k1", Assert.Single(service.Installed).ProcessKey);
        }

        [Fact]
        public void JobStatusMapping_PendingIsRunningAndPausedIsPaused()
        {
            Assert.Equal(UiPath.Service.Api.JobStatus.Running, new RunningJobStatus { ExecutionStatus = ExecutionStatus.Pending }.ToApiJobStatusChanged().Status);
            Assert.Equal(UiPath.Service.Api.JobStatus.Paused, new RunningJobStatus { ExecutionStatus = ExecutionStatus.Paused }.ToApiJobStatusChanged().Status);
        }

        [Fact]
        public async Task PublicRunJob_ReturnsTheOutputAndFaultsThrow()
        {
            var service = new FakeAttendedService { Processes = { FakeAttendedService.Process("k1") } };
            IRobotOperations robot = new PublicRobotOperations(service);

            var output = await robot.RunJob(new RunJobDto { ProcessKey = "k1" }, new UiPath.Message());
            Assert.Equal(1, output.Arguments["out"]);
            Assert.Equal(JobSource.API, service.Started.Single().InitiatedBy);

            service.Ending = job => new JobResult { JobId = job.Id, Error = new InvalidOperationException("broken") };
            var fault = await Assert.ThrowsAsync<JobExecutionException>(() => robot.RunJob(new RunJobDto { ProcessKey = "k1" }, new UiPath.Message()));
            Assert.Contains("broken", fault.Message);

            service.Ending = job => JobResult.CanceledResult(job.Id, null);
            await Assert.ThrowsAsync<OperationCanceledException>(() => robot.RunJob(new RunJobDto { ProcessKey = "k1" }, new UiPath.Message()));
        }

        [Fact]
        public async Task PublicGetProcesses_ListsKeysAndNames()
        {
            var service = new FakeAttendedService { Processes = { FakeAttendedService.Process("k1"), FakeAttendedService.Process("k2") } };

            var processes = await ((IRobotOperations)new PublicRobotOperations(service)).GetProcesses(new GetProcessesDto(), new UiPath.Message());

            Assert.Equal(new[] { "k1", "k2" }, processes.Select(p => p.Key));
            Assert.Equal("k2 name", processes.Last().Name);
        }

        private static UserOperations User(FakeAttendedService service) =>
            new UserOperations(service, new RecordingSettings(), new ServiceCollection().BuildServiceProvider());

        [Fact]
        public async Task UserSignIn_IsRefusedOfflineAndWhileJobsRun()
        {
            var offline = new FakeAttendedService { Info = new OrchestratorInfo { State = ConnectionState.Offline } };
            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => User(offline).SignInCore(new UiPath.Message()));
            Assert.Equal(UiPath.Service.Core.Properties.Resources.OrchestratorController_CannotAuthOffline, error.Message);

            var noAuthority = new FakeAttendedService();
            error = await Assert.ThrowsAsync<InvalidOperationException>(() => User(noAuthority).SignInCore(new UiPath.Message()));
            Assert.Equal(UiPath.Service.Core.Properties.Resources.OrchestratorController_TokenAuthUnavailable, error.Message);

            var busy = new FakeAttendedService { Info = new OrchestratorInfo { State = ConnectionState.Connected, AuthorityUrl = "https://id.example", InteractiveClientId = "c" } };
            busy.Running.Add(new RunningJobStatus { JobId = Guid.NewGuid() });
            error = await Assert.ThrowsAsync<InvalidOperationException>(() => User(busy).SignOut(new UiPath.Message()));
            Assert.Equal(UiPath.Service.Core.Properties.Resources.UserOperations_JobsRunning, error.Message);
        }

        [Fact]
        public async Task UserInfo_IsUnavailableWithoutAnAuthority()
        {
            var info = await User(new FakeAttendedService()).GetUserInfo();

            Assert.Equal(UserInfoState.Unavailable, info.State);
        }

        private sealed class RecordingSettings : ISettingsOperations
        {
            public Task DisconnectFromServer(UiPath.Message message = null) => Task.CompletedTask;
            public Task<string> GetOrchestratorUrl() => Task.FromResult<string>(null);
            public Task<bool> ConnectToServer(ConnectToServerParameters parameters, CancellationToken ct = default) => Task.FromResult(true);
            public Task<string> GetMachineKey() => Task.FromResult<string>(null);
            public Task<UiPath.Models.LogLevel> GetLogLevel() => Task.FromResult(UiPath.Models.LogLevel.Info);
            public Task SetLogLevel(SetValueParameters<UiPath.Models.LogLevel> parameters) => Task.CompletedTask;
            public Task<bool> IsCurrentUserAllowedToConnect() => Task.FromResult(true);
        }
    }
}
