using System.Threading;
using System.Threading.Tasks;
using UiPath.Vision.Core.Shared.OCR.Engine;
using UiPath.Vision.OCR;

namespace UiPath.Vision.Core.OCR
{
    public static class OcrEngineRunner
    {
        /// <summary>Reads the input's image with a new engine from the factory, then disposes it.</summary>
        public static async Task<OCROutput> ScrapeAsync(IEngineFactory engineFactory, OCRInput ocrInput, CancellationToken ct)
        {
            using (var engine = engineFactory.CreateEngine(ocrInput.Options))
            {
                return await engine.ScrapeAsync(ocrInput.GetImage(), ocrInput.Options, ct).ConfigureAwait(false);
            }
        }
    }
}
