using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Enterprise.Tests.P221;
using UiPath.Models;
using UiPath.NuGet;
using UiPath.Robot.Core;
using UiPath.Service.Api.Configuration;
using UiPath.Service.Core;
using UiPath.Service.Core.Persistence;
using UiPath.Service.Impl;
using UiPath.Service.Messages;
using Xunit;

namespace Enterprise.Tests.P332
{
    public class ExecutionManagerTests
    {
        /// <summary>An executor that the test ends; it records the job it was made for.</summary>
        private sealed class TestExecutor : IExecutor
        {
            public Guid Id { get; } = Guid.NewGuid();
            public JobModel Job;
            public StopStrategy? StoppedWith;
            public event EventHandler<JobResult> Exited;
            public Task Start() => Task.CompletedTask;
            public void Stop(StopStrategy strategy)
            {
                StoppedWith = strategy;
                Exit(new JobResult { JobId = Job.Id, Error = new Exception("stopped") });
            }
            public Task<bool> Pause() => Task.FromResult(true);
            public Task<bool> Resume() => Task.FromResult(true);
            public void Exit(JobResult result) => Exited?.Invoke(this, result);
        }

        private sealed class TestExecutorFactory : IExecutorFactory
        {
            public readonly TaskCompletionSource<TestExecutor> Created = new TaskCompletionSource<TestExecutor>(TaskCreationOptions.RunContinuationsAsynchronously);
            public IExecutor Create(CreateExecutorArgs args)
            {
                var executor = new TestExecutor { Job = args.JobModel };
                Created.SetResult(executor);
                return executor;
            }
        }

        private sealed class CoreWfFactory : IExecutorFactory, UiPath.Service.Settings.IRobotSettings
        {
            public bool LowLevelTracing => false;
            public bool LoginToConsoleDefault => false;
            public UiPath.Service.Settings.ConnectionSettings ConnectionSettings { get; set; }
            public TimeSpan SessionCacheDuration => TimeSpan.Zero;
            public IExecutor Create(CreateExecutorArgs args) =>
                new CoreWfExecutorProxy(this, new MessageDispatcher(), args.JobModel.Id);
        }

        private static (ExecutionManager Manager, TestExecutorFactory Factory) Manager(TempFolder temp, IExecutorFactory executorFactory = null)
        {
            var factory = new TestExecutorFactory();
            var packages = new PackageService(new ProjectInstaller(new PackageManager(), null), temp.Sub("installed"));
            var manager = new ExecutionManager(null, executorFactory ?? factory, packages, new PersistenceBlobManager(temp.Sub("persistence")),
                null, null, new EnvironmentImpl(), null);
            return (manager, factory);
        }

        private static JobModel Job(string feed, string package = "Invoice") => new JobModel
        {
            Id = Guid.NewGuid(),
            ProjectName = package,
            TargetFramework = UiPath.Shared.TargetFramework.Net6,
            Process = new PublishedProcess { ProcessKey = "key", PackageId = package, PackageVersion = "1.0.0", FeedUrl = feed },
        };

        private static StartJobArgs Args(JobModel job) =>
            new StartJobArgs(job, new PasswordCredential(UserIdentity.Current, null));

        internal static async Task WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 800 && !condition(); i++)
            {
                await Task.Delay(25);
            }
        }

        [Fact]
        public async Task StartJob_InstallsTheProcessRunsItsExecutorAndKeepsTheEndedStatus()
        {
            using var temp = new TempFolder();
            var feed = temp.Sub("feed");
            ProjectInstallerTests.MakeProcess(feed, "Invoice", "1.0.0", "Helpers.Lib");
            Nupkg.Make(feed, "Helpers.Lib", "1.0.0", framework: "net6.0");
            var (manager, factory) = Manager(temp);
            var job = Job(feed);
            IJob handled = null;

            manager.StartJob(new StartJobArgs(job, new PasswordCredential(UserIdentity.Current, null), setHandlers: j => handled = j));
            var executor = await factory.Created.Task.WaitAsync(TimeSpan.FromSeconds(10));

            Assert.Same(handled, manager.GetJob(job.Id));
            Assert.EndsWith(System.IO.Path.Combine("Invoice", "1.0.0", "content"), executor.Job.WorkflowFile.Directory);
            Assert.Equal(JobState.Running, manager.GetJobStatus(job.Id).State);
            Assert.Single(manager.GetRunningJobs(UserIdentity.Current));
            Assert.NotEmpty(System.IO.Directory.GetFiles(temp.Sub("installed"), "helpers.lib*.nupkg", new System.IO.EnumerationOptions { MatchCasing = System.IO.MatchCasing.CaseInsensitive, RecurseSubdirectories = true }));

            executor.Exit(JobResult.CompletedResult(job.Id, null));

            Assert.Empty(manager.GetAllJobs());
            Assert.Equal(JobState.Successful, manager.GetJobStatus(job.Id).State);
            Assert.Throws<InvalidOperationException>(() => manager.GetJob(job.Id));
        }

        [Fact]
        public async Task AJobWhoseProcessIsInNoFeedEndsFaultedWithTheInstallTextAndMarksTheFolderFailed()
        {
            using var temp = new TempFolder();
            var (manager, factory) = Manager(temp);
            var job = Job(temp.Sub("empty-feed"));

            manager.StartJob(Args(job));
            await WaitFor(() => !manager.GetAllJobs().Any());

            var status = manager.GetJobStatus(job.Id);
            Assert.Equal(JobState.Faulted, status.State);
            Assert.Equal(string.Format(UiPath.Service.Core.Properties.Resources.Robot_FailedInstallPackage, "Invoice", "1.0.0"), status.Info);
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(temp.Path, "installed", "Invoice", "1.0.0", ".fail")));
            Assert.False(factory.Created.Task.IsCompleted);
        }

        [Fact]
        public async Task AJobWhoseExecutorProcessFailsEndsFaultedWithItsExitCode()
        {
            using var temp = new TempFolder();
            var feed = temp.Sub("feed");
            ProjectInstallerTests.MakeProcess(feed, "Invoice", "1.0.0", "Helpers.Lib");
            Nupkg.Make(feed, "Helpers.Lib", "1.0.0", framework: "net6.0");
            var (manager, _) = Manager(temp, new CoreWfFactory());
            var job = Job(feed);

            // The executor program does not ship beside the tests, so dotnet ends with an error.
            manager.StartJob(Args(job));
            await WaitFor(() => !manager.GetAllJobs().Any());

            var status = manager.GetJobStatus(job.Id);
            Assert.Equal(JobState.Faulted, status.State);
            Assert.Contains("exit code", status.Info);
        }

        /// <summary>The service's side of console executors: it hands out the jobs and keeps their logs.</summary>
        private sealed class ConsoleHost : IExecutorFactory
        {
            public readonly MessageDispatcher Dispatcher = new MessageDispatcher();
            public readonly System.Collections.Concurrent.ConcurrentQueue<string> Logs = new System.Collections.Concurrent.ConcurrentQueue<string>();
            private readonly System.Collections.Concurrent.ConcurrentDictionary<Guid, JobModel> _jobs = new System.Collections.Concurrent.ConcurrentDictionary<Guid, JobModel>();

            public ConsoleHost() => Dispatcher.RegisterHandler(this);

            public IExecutor Create(CreateExecutorArgs args)
            {
                _jobs[args.JobModel.Id] = args.JobModel;
                return new ConsoleExecutorProxy(Dispatcher, args.JobModel.Id);
            }

            [MessageHandler]
            private Task OnAvailable(AvailableMsg message, CancellationToken ct)
            {
                message.Response = _jobs[message.JobId];
                return Task.CompletedTask;
            }

            [MessageHandler]
            private Task OnLog(ExecutorLogMsg message, CancellationToken ct)
            {
                Logs.Enqueue(message.Value);
                return Task.CompletedTask;
            }
        }

        [Fact]
        public async Task AConsoleJobSendsItsExecutorsOutputAsJsonLogsOfTheJob()
        {
            using var temp = new TempFolder();
            var feed = temp.Sub("feed");
            ProjectInstallerTests.MakeProcess(feed, "Invoice", "1.0.0", "Helpers.Lib");
            Nupkg.Make(feed, "Helpers.Lib", "1.0.0", framework: "net6.0");
            var host = new ConsoleHost();
            try
            {
                var (manager, _) = Manager(temp, host);
                var job = Job(feed);

                // The made package holds no program, so dotnet reports it on its error output and fails.
                manager.StartJob(Args(job));
                await WaitFor(() => !manager.GetAllJobs().Any());
                // The executor's output lines may still be on their way when the job has ended.
                await WaitFor(() => host.Logs.Select(Newtonsoft.Json.Linq.JObject.Parse).Any(log => (string)log["level"] == "Error"));

                Assert.Equal(JobState.Faulted, manager.GetJobStatus(job.Id).State);
                var logs = host.Logs.Select(Newtonsoft.Json.Linq.JObject.Parse).ToList();
                Assert.All(logs, log => Assert.Equal(job.Id.ToString(), (string)log["jobId"]));
                Assert.Contains(logs, log => (string)log["level"] == "Error" && ((string)log["message"]).Length > 0);
                Assert.Contains(logs, log => ((string)log["message"]).StartsWith("Job started Invoice"));
            }
            finally
            {
                host.Dispatcher.Shutdown();
            }
        }

        [Fact]
        public async Task StopJobAndShutdown_StopTheRunningJobsAndRefuseNewOnes()
        {
            using var temp = new TempFolder();
            var feed = temp.Sub("feed");
            ProjectInstallerTests.MakeProcess(feed, "Invoice", "1.0.0", "Helpers.Lib");
            Nupkg.Make(feed, "Helpers.Lib", "1.0.0", framework: "net6.0");
            var (manager, factory) = Manager(temp);
            var job = Job(feed);
            manager.StartJob(Args(job));
            var executor = await factory.Created.Task.WaitAsync(TimeSpan.FromSeconds(10));
            // The job takes the executor after the factory hands it out: stop it once it runs.
            for (var i = 0; i < 200 && manager.GetJobStatus(job.Id).State != JobState.Running; i++)
            {
                await Task.Delay(50);
            }

            // A second start of the same id is ignored; Cancel refuses while a job runs.
            manager.StartJob(Args(job));
            Assert.Single(manager.GetAllJobs());
            await Assert.ThrowsAsync<InvalidOperationException>(() => manager.HandleRunningJobs(RunningJobHandling.Cancel));

            await ((ISingleThreadedHostedService)manager).StopAsync(CancellationToken.None);

            Assert.Equal(StopStrategy.CancelThenKill, executor.StoppedWith);
            Assert.Equal(JobState.Faulted, manager.GetJobStatus(job.Id).State);
            Assert.False(manager.AcceptNewJobs);
            Assert.Throws<NotSupportedException>(() => manager.StartJob(Args(Job(feed))));
        }
    }
}
