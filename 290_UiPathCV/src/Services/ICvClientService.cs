/*
 * Contract for a CV client: detect controls in an analysis request, and send a report made from an
 * image file path, a report request and server settings. Both calls are async and take a
 * cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.CV.Client;
using UiPath.CV.Models;

namespace UiPath.CV.Services
{
    public interface ICvClientService
    {
        Task<DetectControlsResponse> DetectControlsAsync(ICvAnalysisRequest request, CancellationToken token);

        Task<bool> ReportAsync(string imageFilePath, ReportRequest request, ServerSettings server, CancellationToken token);
    }
}
