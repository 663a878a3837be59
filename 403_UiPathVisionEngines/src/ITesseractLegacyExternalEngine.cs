/*
 * Abstraction over the native Tesseract wrapper, so TesseractLegacyEngine can take any
 * implementation through its internal constructor; Initialized reports whether Initialize
 * completed.
 */
using System;
using UiPath.Vision.Core.Shared.Engines;
using UiPath.Vision.OCR.Engine;

namespace UiPath.Vision.Engines
{
    internal interface ITesseractLegacyExternalEngine : IDisposable
    {
        void Initialize(string dataPath,string language, bool extractWords);

        void Preprocess(GoogleOptions options);

        TesseractLegacyResult Recognize(VisionImage image);
        
        bool Initialized { get; }
    }
}
