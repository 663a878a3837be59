/*
 * Declares the calls a client makes on a CV host process over IPC: loading dependency paths,
 * scraping whole or split requests, a liveness ping and shutdown.
 */
using System.Threading.Tasks;
using UiPath.CVLocalServer.Core;

namespace UiPath.CVLocalServer;

public interface IHostService
{
    Task InitDependencies(string[] paths);

    // EXTRA method - used for local execution only
    Task<CVAndOCRResult> ScrapeAsync(CVLocalServerInputRequest cvLocalServerInputRequest);

    Task Shutdown();

    Task<bool> Ping();

    Task SendScrapeRequestAsync(CVLocalServerInputSplitRequest cvLocalServerInputSplitRequest);

    Task<CVAndOCRResult> ScrapeAsyncSplit(CVLocalServerInputSplitRequest cvLocalServerInputSplitRequest);
}
