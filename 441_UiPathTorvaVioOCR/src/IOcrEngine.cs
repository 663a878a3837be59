/*
 * Contract for asynchronous, cancellable OCR that turns an OcrImage into an OcrResult.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.TorvaVio.OCR
{
    internal interface IOcrEngine
    {
        Task<OcrResult> Execute(OcrImage ocrImage, CancellationToken token);
    }
}
