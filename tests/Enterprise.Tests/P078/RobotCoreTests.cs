using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Models;
using UiPath.Models.JobExceptionExtensions;
using UiPath.Robot.Core;
using UiPath.Robot.Core.Utilities;
using UiPath.Service.Api;
using Xunit;

namespace Enterprise.Tests.P078
{
    public class RobotCoreTests
    {
        [Fact]
        public void FaultedDetails_TravelWithTheException()
        {
            var error = new InvalidOperationException("job failed");
            Assert.Null(error.GetFaultedDetails());

            var details = new FaultedDetails();
            error.SetFaultedDetails(details);

            Assert.Same(details, error.GetFaultedDetails());
        }

        [Fact]
        public void StartProcessMessage_BecomesLaunchParameters()
        {
            var message = new StartProcessInSessionMessage { FilePath = "/bin/robot", Arguments = "--run", TargetSession = TargetSession.UserChildSession };

            Assert.Equal(new StartProcessParameters("/bin/robot", "--run", TargetSession.UserChildSession), message.ToStartProcessParameters());
        }

        [Fact]
        public void ResourceMonitor_ReportsPhysicalMemoryInMegabytes()
        {
            var usage = new SystemResourceMonitor().GetResourceUsage();

            Assert.InRange(usage.TotalPhysicalMemory, 64UL, 1UL << 24);
            Assert.InRange(usage.AvailablePhysicalMemory, 1UL, usage.TotalPhysicalMemory);
        }

        [Fact]
        public void SystemOperations_CreateFilesAndLocks()
        {
            var root = Path.Combine(Path.GetTempPath(), "p078-" + Guid.NewGuid().ToString("N"));
            try
            {
                var file = Path.Combine(root, "sub", "state.json");
                SystemOperations.CreateFileForEveryone(file);
                Assert.Equal(0, new FileInfo(file).Length);
                File.WriteAllText(file, "kept");
                SystemOperations.CreateFileForEveryone(file);
                Assert.Equal("kept", File.ReadAllText(file));
            }
            finally
            {
                Directory.Delete(root, true);
            }

            var name = "p078-" + Guid.NewGuid().ToString("N");
            using var mutex = SystemOperations.CreateMutexForEveryone(name, out var createdNew);
            using var same = SystemOperations.CreateMutexForEveryone(name, out var createdAgain);
            Assert.True(createdNew);
            Assert.False(createdAgain);
            bool TakenByAnotherThread()
            {
                var taken = false;
                var thread = new Thread(() => { taken = same.WaitOne(0); if (taken) same.ReleaseMutex(); });
                thread.Start();
                thread.Join();
                return taken;
            }
            using (SystemOperations.AcquireLock(mutex))
                Assert.False(TakenByAnotherThread());
            Assert.True(TakenByAnotherThread());

            // A holder that ends without releasing leaves the mutex abandoned; the lock is still taken.
            var quitter = new Thread(() => same.WaitOne());
            quitter.Start();
            quitter.Join();
            using (SystemOperations.AcquireLock(mutex))
                Assert.False(TakenByAnotherThread());
            Assert.True(TakenByAnotherThread());
        }

        [Fact]
        public async Task HttpDiagnosticListener_PassesOnTheChosenHttpEvents()
        {
            var received = new ConcurrentQueue<KeyValuePair<string, object>>();
            var uri = new Uri("http://127.0.0.1:1/p078-" + Guid.NewGuid().ToString("N"));
            using var subscription = DiagnosticListener.AllListeners.Subscribe(
                new HttpDiagnosticListener(name => name == "System.Net.Http.Exception", received.Enqueue));

            using var client = new HttpClient();
            await Assert.ThrowsAsync<HttpRequestException>(() => client.GetAsync(uri));

            var ours = received.Where(e => (e.Value.GetType().GetProperty("Request")?.GetValue(e.Value) as HttpRequestMessage)?.RequestUri == uri).ToArray();
            Assert.Equal(new[] { "System.Net.Http.Exception" }, ours.Select(e => e.Key));
        }
    }
}
