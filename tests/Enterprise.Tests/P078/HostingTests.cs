using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Win32.SafeHandles;
using Nito.AsyncEx;
using UiPath.Robot.Core;
using Xunit;

namespace Enterprise.Tests.P078
{
    public class HostingTests
    {
        public sealed class PlainDisposable : IDisposable
        {
            public void Dispose() { }
        }

        public sealed class SafeDisposable : SingleThreadedDisposable
        {
            public SafeDisposable() : base(TaskScheduler.Default) { }
        }

        public interface IRecorder
        {
        }

        public sealed class RecordingService : IRecorder, ISingleThreadedHostedService
        {
            public List<(string Call, int Thread)> Calls { get; } = new();

            public Task StartAsync(CancellationToken cancellationToken) => Record("start");
            public Task StopAsync(CancellationToken cancellationToken) => Record("stop");
            public Task DisposeCore() => Record("dispose");

            private Task Record(string call)
            {
                Calls.Add((call, Environment.CurrentManagedThreadId));
                return Task.CompletedTask;
            }
        }

        [Fact]
        public void UnsafeDisposables_AreRejected()
        {
            var unsafeByType = new ServiceCollection().AddSingleton<PlainDisposable>();
            Assert.Contains("unsafe disposable", Assert.Throws<Exception>(() => unsafeByType.EnsureSingleThreadedDisposables()).Message);

            var safe = new ServiceCollection()
                .AddSingleton<SafeDisposable>()
                .AddSingleton(typeof(SafeFileHandle))
                .AddSingleton<RecordingService>();
            safe.EnsureSingleThreadedDisposables();

            // A factory's result is checked when it is resolved.
            var byFactory = new ServiceCollection().AddSingleton(_ => new PlainDisposable());
            byFactory.EnsureSingleThreadedDisposables();
            using var provider = byFactory.BuildServiceProvider();
            Assert.Throws<Exception>(() => provider.GetRequiredService<PlainDisposable>());
        }

        [Fact]
        public async Task HostedSingleton_RunsOnTheSharedScheduler()
        {
            using var thread = new AsyncContextThread();
            var services = new ServiceCollection()
                .AddSingleton(thread.Factory.Scheduler)
                .AddHostedSingleton<IRecorder, RecordingService>();
            services.EnsureSingleThreadedDisposables();
            var provider = services.BuildServiceProvider();

            var hosted = Assert.Single(provider.GetServices<IHostedService>());
            await hosted.StartAsync(CancellationToken.None);
            await hosted.StopAsync(CancellationToken.None);
            var service = (RecordingService)provider.GetRequiredService<IRecorder>();
            await provider.DisposeAsync();

            Assert.Equal(new[] { "start", "stop", "dispose" }, service.Calls.ConvertAll(c => c.Call));
            Assert.All(service.Calls, c => Assert.Equal(service.Calls[0].Thread, c.Thread));
            Assert.NotEqual(Environment.CurrentManagedThreadId, service.Calls[0].Thread);
        }
    }
}
