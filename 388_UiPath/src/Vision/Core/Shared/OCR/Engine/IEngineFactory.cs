using UiPath.Vision.OCR;
using UiPath.Vision.OCR.Engine;

namespace UiPath.Vision.Core.Shared.OCR.Engine
{
    /// <summary>Makes the engine that a host uses for one call.</summary>
    public interface IEngineFactory
    {
        IEngine CreateEngine(OCROptions options);
    }
}
