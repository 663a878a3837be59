/*
 * Builds an OCRResult from a plain string for the samples, without reading any image.
 */
using System.Drawing;
using System.Linq;
using UiPath.OCR.Contracts.DataContracts;

namespace UiPath.OCR.Contracts.Samples;

internal static class OCRResultHelper
{
    /// <summary>
    /// Text must be non-null because Split is called on it. Splitting on single spaces turns "a  b"
    /// into three words: "a", "", "b".
    /// </summary>
    internal static OCRResult FromText(string text)
    {
        // Every character gets the same four-point box, and confidence and skew stay zero.
        return new OCRResult
        {
            Text = text,
            Words = text.Split(' ')
                    .Select(word => new Word
                    {
                        Text = word,
                        Characters = word
                            .Select(ch => new Character
                            {
                                Char = ch,
                                PolygonPoints = new[] { new PointF(100, 100), new PointF(200, 100), new PointF(100, 200), new PointF(200, 200) }
                            })
                            .ToArray()
                    })
                    .ToArray(),
            Confidence = default,
            SkewAngle = default,
        };
    }
}
