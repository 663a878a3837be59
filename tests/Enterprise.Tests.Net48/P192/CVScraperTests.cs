using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.CVLocalServer;
using UiPath.CVLocalServer.Core;
using Xunit;

namespace Enterprise.Tests.Net48.P192
{
    public class CVScraperTests
    {
        private sealed class RecordingHost : IHostService
        {
            public readonly List<CVLocalServerInputSplitRequest> Slices = new List<CVLocalServerInputSplitRequest>();
            public readonly List<byte[]> SliceData = new List<byte[]>();
            public CVLocalServerInputRequest Whole;

            public Task InitDependencies(string[] paths) => Task.CompletedTask;
            public Task Shutdown() => Task.CompletedTask;
            public Task<bool> Ping() => Task.FromResult(true);

            public Task<CVAndOCRResult> ScrapeAsync(CVLocalServerInputRequest request)
            {
                Whole = request;
                return Task.FromResult(new CVAndOCRResult { MaxOCR = 1 });
            }

            public Task SendScrapeRequestAsync(CVLocalServerInputSplitRequest request)
            {
                Slices.Add(request);
                SliceData.Add(request.ImageDataSplit);
                return Task.CompletedTask;
            }

            public Task<CVAndOCRResult> ScrapeAsyncSplit(CVLocalServerInputSplitRequest request)
            {
                SliceData.Add(request.ImageDataSplit);
                return Task.FromResult(new CVAndOCRResult { MaxOCR = request.Part });
            }
        }

        private sealed class OneHostClient : HostClient
        {
            public readonly RecordingHost Host = new RecordingHost();
            public readonly LocalHostConnectionManager Connections = new LocalHostConnectionManager();
            public readonly Guid Id = Guid.NewGuid();

            internal override Task<ServiceProxy> CreateServiceProxy(bool force, int timeout, string endPointName = null)
                => Task.FromResult(new ServiceProxy(Host, Id, Connections));

            internal override void ReleaseProxy(IHostService proxy) { }
        }

        [Fact]
        public async Task ScrapeCV_SendsTheImageInOrderedSlicesAndGivesTheHostBack()
        {
            var client = new OneHostClient();
            var image = Enumerable.Range(0, 2 * 1024 * 1024 + 10).Select(i => (byte)i).ToArray();
            var request = new CVLocalServerInputRequest { DetectControls = true };
            request.PrepareForTransmission(image);

            var result = await new CVScraper(client).ScrapeCVAsync(request, CancellationToken.None);

            Assert.Equal(3, result.MaxOCR); // the last slice's part number, after three slices
            Assert.Equal(2, client.Host.Slices.Count);
            Assert.True(client.Host.Slices.TrueForAll(s => s.DetectControls && s.NumberOfSplits == 3));
            Assert.Equal(image, client.Host.SliceData.SelectMany(d => d).ToArray());
            Assert.Contains(client.Id, client.Connections.AvailableConnections);
        }

        [Fact]
        public async Task ScrapeEmbedded_SendsTheRequestWhole_AndACancelledCallSendsNothing()
        {
            var client = new OneHostClient();
            var request = new CVLocalServerInputRequest();
            request.PrepareForTransmission(new byte[] { 1, 2, 3 });

            var result = await new CVScraper(client).ScrapeEmbeddedCVAndOCRAsync(request, CancellationToken.None);
            Assert.Same(request, client.Host.Whole);
            Assert.Equal(1, result.MaxOCR);

            await Assert.ThrowsAsync<OperationCanceledException>(() => new CVScraper(client).ScrapeCVAsync(request, new CancellationToken(true)));
            Assert.Empty(client.Host.SliceData);
        }

        [Fact]
        public async Task DefaultScraper_WithoutTheHostProgram_FailsToStartIt()
        {
            var request = new CVLocalServerInputRequest();
            request.PrepareForTransmission(new byte[] { 1 });

            var error = await Assert.ThrowsAsync<DirectoryNotFoundException>(() => new CVScraper().ScrapeCVAsync(request, CancellationToken.None));
            Assert.Contains(ServiceConfig.ServiceHostProcess, error.Message);
            Assert.False(LocalHostClient.WaitForHostService(30, Guid.NewGuid()));
        }
    }
}
