using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.CoreIpc;
using UiPath.Models;
using UiPath.Service.Api;
using UiPath.Robot.Core;
using UiPath.Service.Core;
using UiPath.Service.Host;
using UiPath.Service.UserHost;
using Enterprise.Tests.P221;
using Xunit;

namespace Enterprise.Tests.P111
{
    [Collection("robot pipes")]
    public class ServiceHostTests
    {
        /// <summary>
        /// The program runs in a terminal (script gives it one), as Ctrl+C reaches a console
        /// program only there; exec leaves no shell between to take it, and env gives Ctrl+C's
        /// signal back its default where the tests run in a background job, which ignores it.
        /// Its temp folder, where its pipe is made, is its own: the name "RobotServices" is
        /// one for the machine, and the robot's other tests and other runs serve it too.
        /// </summary>
        [Fact]
        public void Service_host_runs_the_robot_service_in_the_console_until_ctrl_c()
        {
            var program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UiPath.Service.Host.dll");
            using var temp = new TempFolder();
            var pipe = Path.Combine(temp.Path, "CoreFxPipe_RobotServices");
            var start = new ProcessStartInfo("script", $"-qfec \"exec env --default-signal=INT dotnet '{program}'\" /dev/null")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                Environment = { ["TMPDIR"] = temp.Path },
            };
            var output = new StringBuilder();
            using (var process = Process.Start(start))
            {
                process.OutputDataReceived += (_, e) =>
                {
                    lock (output)
                        output.AppendLine(e.Data);
                };
                process.BeginOutputReadLine();

                // The robot service serves its pipe while it runs.
                using (var client = new NamedPipeClientStream(".", pipe))
                    client.Connect(30000);
                process.StandardInput.Write("\u0003");
                process.StandardInput.Flush();

                var exited = process.WaitForExit(30000);
                lock (output)
                    Assert.True(exited, output.ToString());
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
            Assert.Throws<TimeoutException>(() => new NamedPipeClientStream(".", pipe).Connect(0));
        }

        /// <summary>
        /// The user host's proxy reaches the service's attended operations on the robot pipe: the
        /// service tells it the connection when it connects, and refuses a session while no
        /// server is connected. Stop and shutdown may both come.
        /// </summary>
        [Fact]
        public async Task Robot_service_answers_the_user_hosts_calls_on_its_pipe_and_can_be_stopped_twice()
        {
            var service = new RobotNTService();
            Assert.True(service.Start(null));
            try
            {
                var proxy = await UserHostProxy();

                var refused = await Assert.ThrowsAsync<RemoteException>(() => proxy.BeginOrUpdateSession());
                Assert.True(refused.IsNoUserSessionException());
                // Start-up waits one second for the connection; on a busy machine the service's
                // answer to it comes later.
                await Enterprise.Tests.P332.ExecutionManagerTests.WaitFor(() => proxy.OrchestratorInfo.LastConnectionSucceeded);
                Assert.True(proxy.OrchestratorInfo.LastConnectionSucceeded);
            }
            finally
            {
                Assert.True(service.Stop(null));
                Assert.True(service.Stop(null));
            }
        }

        /// <summary>
        /// A user's job, built as the user host builds it, runs through the service's execution
        /// manager: its process is installed from its feed and its executor started; no executor
        /// program is here, so the job comes back Faulted with that start's error.
        /// </summary>
        [Fact]
        public async Task A_users_job_run_through_the_robot_service_ends_with_its_status_and_error()
        {
            using var feed = new TempFolder();
            var id = "P111Job" + Guid.NewGuid().ToString("N");
            Enterprise.Tests.P332.ProjectInstallerTests.MakeProcess(feed.Path, id, "1.0.0", id + ".Lib");
            Nupkg.Make(feed.Path, id + ".Lib", "1.0.0", framework: "net6.0");
            var process = new PublishedProcess { ProcessKey = "k", PackageId = id, PackageVersion = "1.0.0", FeedUrl = feed.Path, ProcessName = id };
            var service = new RobotNTService();
            Assert.True(service.Start(null));
            try
            {
                var job = AgentOperations.BuildJobModelForProcess(process, JobSource.API);

                var result = await (await UserHostProxy()).RunJob(job).WaitAsync(TimeSpan.FromSeconds(60));

                Assert.Equal((job.Id, CompletedStatus.Faulted), (result.JobId, result.Status));
                Assert.Contains("UiPath.Executor", result.Exception.Message);
            }
            finally
            {
                service.Stop(null);
                // The made packages leave the robot's packages folder.
                foreach (var folder in Directory.GetDirectories(UiPath.NuGet.InstallPackageCommand.DefaultPackagesFolder, id + "*", new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive }))
                    Directory.Delete(folder, true);
            }
        }

        private static async Task<AttendedServiceProxy> UserHostProxy()
        {
            var provider = new ServiceCollection().AddSingleton(TaskScheduler.Default).BuildServiceProvider();
            var proxy = new AttendedServiceProxy(TaskScheduler.Default, provider);
            await ((ISingleThreadedHostedService)proxy).StartAsync(CancellationToken.None);
            return proxy;
        }
    }
}
