/*
 * Creates OCR engines for the host; every call ignores the options and returns a new
 * ScreenOCREngine.
 */
using UiPath.OCR.Core;
using UiPath.Vision.Core.Shared.OCR.Engine;
using UiPath.Vision.OCR;
using UiPath.Vision.OCR.Engine;

namespace UiPath.OCR.Host.OCR.Engine
{
    public class EngineFactory : IEngineFactory
    {
        public IEngine CreateEngine(OCROptions options)
        {
            return new ScreenOCREngine();
        }
    }
}
