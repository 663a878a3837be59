using System.Threading;
using System.Threading.Tasks;
using UiPath.CVLocalServer.Core;

namespace UiPath.CVLocalServer;

/// <summary>
/// Runs scrape requests on a local host process. The regular entry points send the image in
/// chunk-sized slices (the last slice returns the result); the Embedded ones send it whole.
/// </summary>
public class CVScraper : ICVScraper
{
    private static readonly HostClient DefaultHostClient = new LocalHostClient(ServiceConfig.ServiceHostProcess);

    private readonly HostClient _hostClient;

    public CVScraper() : this(DefaultHostClient)
    {
    }

    internal CVScraper(HostClient hostClient)
    {
        _hostClient = hostClient;
    }

    public async Task<CVResult> ScrapeCVAsync(CVLocalServerInputRequest request, CancellationToken cancellationToken)
        => await ScrapeSplitAsync(request, cancellationToken);

    public Task<CVAndOCRResult> ScrapeCVAndOCRAsync(CVLocalServerInputRequest request, CancellationToken cancellationToken)
        => ScrapeSplitAsync(request, cancellationToken);

    public async Task<CVResult> ScrapeEmbeddedCVAsync(CVLocalServerInputRequest request, CancellationToken cancellationToken)
        => await ScrapeWholeAsync(request, cancellationToken);

    public Task<CVAndOCRResult> ScrapeEmbeddedCVAndOCRAsync(CVLocalServerInputRequest request, CancellationToken cancellationToken)
        => ScrapeWholeAsync(request, cancellationToken);

    private async Task<CVAndOCRResult> ScrapeWholeAsync(CVLocalServerInputRequest request, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        using var proxy = await _hostClient.CreateServiceProxy(false, 0);
        return await proxy.HostService.ScrapeAsync(request);
    }

    private async Task<CVAndOCRResult> ScrapeSplitAsync(CVLocalServerInputRequest request, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var numberOfSplits = (int)System.Math.Max(1, (request.ImageDataLength + Utils.ChunkSize - 1) / Utils.ChunkSize);
        var splitRequest = new CVLocalServerInputSplitRequest(request, numberOfSplits);

        using var proxy = await _hostClient.CreateServiceProxy(false, 0);
        for (var part = 0; part < numberOfSplits - 1; part++)
        {
            cancellationToken.ThrowIfCancellationRequested();
            splitRequest.PopulateInput(request);
            await proxy.HostService.SendScrapeRequestAsync(splitRequest);
        }

        splitRequest.PopulateInput(request);
        return await proxy.HostService.ScrapeAsyncSplit(splitRequest);
    }
}
