/*
 * Declares the scraping contract as four asynchronous operations, each taking one input request
 * and a cancellation token and returning either detections alone or detections with OCR responses,
 * plus the error codes a result carries.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.CVLocalServer.Core;

public interface ICVScraper
{
    Task<CVResult> ScrapeCVAsync(CVLocalServerInputRequest request, CancellationToken cancellationToken);
    Task<CVAndOCRResult> ScrapeCVAndOCRAsync(CVLocalServerInputRequest request, CancellationToken cancellationToken);

    Task<CVResult> ScrapeEmbeddedCVAsync(CVLocalServerInputRequest request, CancellationToken cancellationToken);
    Task<CVAndOCRResult> ScrapeEmbeddedCVAndOCRAsync(CVLocalServerInputRequest request, CancellationToken cancellationToken);
}

/// <summary>
/// InvalidCpu shares the numeric value of AVX2NotSupported, so the two compare equal and a switch
/// cannot list both as separate cases.
/// </summary>
public enum LocalServerError
{
    None,
    AVX2NotSupported,
    MaxOCR,
    /// <summary>The host's name for AVX2NotSupported: the processor can't run the models.</summary>
    InvalidCpu = AVX2NotSupported
}
