/*
 * Read-only OCR request settings: word extraction, optional timeout and scale, profile, language,
 * optional filter region, and engine-specific options carried as one string.
 */
using System.Drawing;

namespace UiPath.Vision.OCR.Engine
{
    public interface IOCROptions
    {
        bool ExtractWords { get; }
        int? Timeout { get; }
        OCRProfile Profile { get; }
        string Language { get; }
        double? Scale { get; }
        Rectangle? FilterRegion { get; }

        string EngineOptions { get; }
    }
}
