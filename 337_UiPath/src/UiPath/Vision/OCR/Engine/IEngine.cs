using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Vision.OCR.Engine
{
    public interface IEngine : IDisposable
    {
        /// <summary>Reads the text of the image with the given options; an engine reads one image.</summary>
        Task<OCROutput> ScrapeAsync(Bitmap image, OCROptions options, CancellationToken ct);
    }
}
