using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using NuGet.Common;
using NuGet.Configuration;
using NuGet.Packaging;
using NuGet.Protocol;
using NuGet.Protocol.Core.Types;
using NuGet.Versioning;
using UiPath.NuGet;
using Xunit;
using MsLogLevel = Microsoft.Extensions.Logging.LogLevel;
using NuGetLogLevel = NuGet.Common.LogLevel;

namespace Enterprise.Tests.P023
{
    public class NuGetTests
    {
        private sealed class CapturingLogger : Microsoft.Extensions.Logging.ILogger
        {
            public List<(MsLogLevel Level, string Text)> Entries { get; } = new List<(MsLogLevel, string)>();
            public IDisposable BeginScope<TState>(TState state) where TState : notnull => null;
            public bool IsEnabled(MsLogLevel logLevel) => true;
            public void Log<TState>(MsLogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) =>
                Entries.Add((logLevel, formatter(state, exception)));
        }

        /// <summary>Answers every request from memory: a package body for .nupkg paths, else the given status.</summary>
        private sealed class FeedHandler : HttpMessageHandler
        {
            public HttpStatusCode Status { get; set; } = HttpStatusCode.OK;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
                Task.FromResult(new HttpResponseMessage(Status) { Content = new ByteArrayContent(new byte[1234]), RequestMessage = request });
        }

        [Fact]
        public async Task ExtensionsLoggerKeepsWarningsAndErrorsWithTheirCodeAndLogsTheRestAsInformation()
        {
            var target = new CapturingLogger();
            var logger = new ExtensionsLogger(target);

            logger.Log(LogMessage.CreateWarning(NuGetLogCode.NU1603, "approximate match"));
            await logger.LogAsync(LogMessage.CreateError(NuGetLogCode.NU1101, "no such package"));
            logger.Log(new LogMessage(NuGetLogLevel.Minimal, "restoring"));
            logger.LogDebug("resolving");

            Assert.Equal(new[]
            {
                (MsLogLevel.Warning, "NU1603: approximate match"),
                (MsLogLevel.Error, "NU1101: no such package"),
                (MsLogLevel.Information, "restoring"),
                (MsLogLevel.Information, "resolving"),
            }, target.Entries);
        }

        private static (HttpSource Source, FeedHandler Feed, List<PackageDownloadStatus> Statuses, InstallPackageCommand Command) DownloadPipeline()
        {
            var command = new InstallPackageCommand();
            var statuses = new List<PackageDownloadStatus>();
            command.PackageDownloadEvent += (_, status) => { lock (statuses) statuses.Add(status); };
            var feed = new FeedHandler();
            var handler = new HttpHandlerResourceV3(new HttpClientHandler(), new PackageDownloadInterceptor(feed, command));
            var source = new HttpSource(new PackageSource("https://feed.test/v3/index.json"), () => Task.FromResult<HttpHandlerResource>(handler), NullThrottle.Instance);
            return (source, feed, statuses, command);
        }

        private static Task<int> Download(HttpSource source, string url) =>
            source.ProcessStreamAsync(new HttpSourceRequest(url, NullLogger.Instance) { IgnoreNotFounds = true },
                async stream =>
                {
                    if (stream != null)
                        await stream.CopyToAsync(Stream.Null);
                    return 0;
                }, NullLogger.Instance, CancellationToken.None);

        [Fact]
        public async Task EachPackageDownloadSendsItsStartWithTheSizeAndThenItsEnd()
        {
            var (source, _, statuses, command) = DownloadPipeline();
            var messages = new List<string>();
            command.Logger = new LoggerAdapter(messages);
            const string url = "https://feed.test/v3/flatcontainer/a/1.0.0/a.1.0.0.nupkg";

            await Download(source, url);
            await Download(source, url);

            Assert.Equal(new[] { PackageDownloadState.Started, PackageDownloadState.Finished, PackageDownloadState.Started, PackageDownloadState.Finished },
                statuses.Select(s => s.State));
            Assert.All(statuses, s => Assert.Equal(url, s.PackageUrl));
            Assert.Equal(1234, statuses[0].PackageSizeInBytes);
            Assert.Contains(messages, m => m.StartsWith("Finished downloading " + url) && m.EndsWith("Package size: 1234 bytes"));
        }

        [Fact]
        public async Task OnlySuccessfulPackageResponsesAreWatched()
        {
            var (source, feed, statuses, _) = DownloadPipeline();

            await Download(source, "https://feed.test/v3/index.json");
            feed.Status = HttpStatusCode.NotFound;
            await Download(source, "https://feed.test/v3/flatcontainer/b/1.0.0/b.1.0.0.nupkg");

            Assert.Empty(statuses);
        }

        private sealed class LoggerAdapter : LoggerBase
        {
            private readonly List<string> _messages;
            public LoggerAdapter(List<string> messages) => _messages = messages;
            public override void Log(ILogMessage message) { lock (_messages) _messages.Add(message.Message); }
            public override Task LogAsync(ILogMessage message) { Log(message); return Task.CompletedTask; }
        }

        [Fact]
        public async Task UnsignedOrUnreadablePackagesAreNotAuthorSignedAndCancellationReachesTheCaller()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "p023-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var unsigned = Path.Combine(folder, "a.1.0.0.nupkg");
                var builder = new PackageBuilder { Id = "a", Version = NuGetVersion.Parse("1.0.0"), Description = "a" };
                builder.Authors.Add("tests");
                builder.Files.Add(new PhysicalPackageFile(new MemoryStream(new byte[] { 1 })) { TargetPath = "content/a.txt" });
                using (var stream = File.Create(unsigned))
                    builder.Save(stream);
                var garbage = Path.Combine(folder, "b.1.0.0.nupkg");
                File.WriteAllText(garbage, "not a zip");

                Assert.False(await PackageSigning.IsAuthorSignedByUiPath(unsigned));
                Assert.False(await PackageSigning.IsAuthorSignedByUiPath(garbage));
                Assert.False(await PackageSigning.IsAuthorSignedByUiPath(Path.Combine(folder, "missing.nupkg")));
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => PackageSigning.IsAuthorSignedByUiPath(unsigned, new CancellationToken(true)));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
