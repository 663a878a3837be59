/*
 * Records where a page's tokens came from and the skew angle that applies to them. Shared
 * instances with zero skew cover the no-source, PDF and plain-text cases. OCR contexts are created
 * per page with their measured angle. WithoutSkew returns a copy that keeps the source and sets
 * the angle to zero.
 */
using System.Collections.Immutable;
using Newtonsoft.Json;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;

namespace UiPath.TorvaVio.Digitization.Tokenization.Data
{
    internal sealed class TokenizationContext
    {
        public static readonly TokenizationContext NoContext = new TokenizationContext(ProcessingSource.None, 0);
        public static readonly TokenizationContext PdfContext = new TokenizationContext(ProcessingSource.Pdf, 0);
        public static readonly TokenizationContext PlainTextContext = new TokenizationContext(ProcessingSource.PlainText, 0f);

        public readonly ProcessingSource ProcessingSource;
        public readonly float SkewAngle;

        [JsonConstructor]
        private TokenizationContext(ProcessingSource processingSource, float skewAngle)
        {
            ProcessingSource = processingSource;
            SkewAngle = skewAngle;
        }

        public static TokenizationContext OcrContext(float skewAngle)
        {
            return new TokenizationContext(ProcessingSource.Ocr, skewAngle);
        }

        internal TokenizationContext WithoutSkew()
        {
            return new TokenizationContext(ProcessingSource, 0);
        }
    }
}
