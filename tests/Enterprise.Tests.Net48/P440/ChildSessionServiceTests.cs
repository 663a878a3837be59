using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Enterprise.Tests.P312;
using UiPath.ChildSession.Client;
using UiPath.ChildSession.Client.UI;
using UiPath.ChildSession.Service;
using UiPath.CoreIpc.NamedPipe;
using UiPath.Models;
using UiPath.Service.Api;
using Xunit;

namespace Enterprise.Tests.P440
{
    [Collection("ChildSession")]
    public class ChildSessionServiceTests
    {
        private static Task<int> _firstStart;
        private static string _firstStartMarker;
        private readonly ChildSessionFixture _fixture;

        public ChildSessionServiceTests(ChildSessionFixture fixture) => _fixture = fixture;

        /// <summary>
        /// The client's first call opens the session and creates the mutex; the service is started
        /// (in this process, as named mutexes do not cross processes under Mono) once the mutex
        /// is there, as the child session's logon would start it.
        /// </summary>
        private Task<int> FirstStartThroughTheClient()
        {
            lock (typeof(ChildSessionServiceTests))
            {
                if (_firstStart != null)
                    return _firstStart;
                _firstStartMarker = Path.Combine(_fixture.ConfigFolder, "started.txt");
                // Under Mono the pipe is a socket file; the service of an earlier test run ends
                // with the test process and leaves it behind, and a new server can't take it over.
                File.Delete(Path.Combine(Path.GetTempPath(), "CoreFxPipe_" + Communication.RobotChildSessionServicesPipeName));
                var client = new ChildSessionClient(_fixture.FormsHost.Scheduler);
                _firstStart = client.StartProcessInChildSession(
                    new StartProcessParameters("/bin/sh", $"-c \"echo started > '{_firstStartMarker}'\"", TargetSession.UserChildSession),
                    CancellationToken.None);
                var deadline = DateTime.UtcNow.AddSeconds(20);
                while (!Mutex.TryOpenExisting(ChildSessionClient.AllowChildSessionServiceStarted, MutexRights.Synchronize, out _) && DateTime.UtcNow < deadline)
                    Thread.Sleep(50);
                new Thread(() => ServiceBootstrapper.Main(new string[0])) { IsBackground = true }.Start();
                return _firstStart;
            }
        }

        [Fact]
        public void StartedWithoutTheClientTheServiceExits() => MonoExit.Twice(() =>
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UiPath.ChildSession.Service.exe");
            var start = new ProcessStartInfo("mono", $"\"{exe}\"") { UseShellExecute = false, RedirectStandardError = true };
            using (var process = Process.Start(start))
            {
                var errors = process.StandardError.ReadToEndAsync();
                MonoExit.Exited(process, 30000);
                Assert.Equal(255, process.ExitCode);
                Assert.Contains("not initiated by client", errors.Result);
            }
        });

        [Fact]
        public async Task ClientStartsAProcessInTheChildSessionThroughTheService()
        {
            var processId = await FirstStartThroughTheClient();

            Assert.True(processId > 0);
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (!File.Exists(_firstStartMarker) && DateTime.UtcNow < deadline)
                await Task.Delay(50);
            Assert.Equal("started", File.ReadAllText(_firstStartMarker).Trim());
        }

        [Fact]
        public async Task ServiceShowsTheWayBackToTheMainDesktop()
        {
            await FirstStartThroughTheClient();
            var service = NamedPipeClient.CreateProxy<IChildSessionService>(Communication.RobotChildSessionServicesPipe());

            await service.ShowSwitchDesktopForm();
            await service.ShowSwitchDesktopForm();

            var forms = await Task.Factory.StartNew(() => Application.OpenForms.OfType<SwitchToMainDesktopForm>().Select(f => f.Visible).ToList(),
                CancellationToken.None, TaskCreationOptions.None, _fixture.FormsHost.Scheduler);
            Assert.Equal(new[] { true }, forms);
        }

        [Fact]
        public async Task AFailingStartComesBackToTheCaller()
        {
            await FirstStartThroughTheClient();
            var service = NamedPipeClient.CreateProxy<IChildSessionService>(Communication.RobotChildSessionServicesPipe());

            var error = await Assert.ThrowsAsync<UiPath.CoreIpc.RemoteException>(() => service.StartProcess("/nonexistent/program", ""));
            Assert.Contains("Win32Exception", error.Message);
        }
    }
}
