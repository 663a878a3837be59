/*
 * Host service variant whose engines come from a new EngineFactory created on each property
 * access.
 */
using UiPath.OCR.Host.OCR.Engine;
using UiPath.Vision.Core.Shared.OCR.Engine;
using UiPath.Vision.Host.Service;

namespace UiPath.OCR.Host.Service
{
    internal class OCRHostService : HostServiceWithRefContext
    {
        protected override IEngineFactory EngineFactory => new EngineFactory();
    }
}
