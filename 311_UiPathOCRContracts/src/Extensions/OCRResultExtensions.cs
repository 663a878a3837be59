/*
 * Flattens an OCR result into rectangle-to-text pairs, turning each word's polygon into a bounding
 * box via ToRectangle.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UiPath.OCR.Contracts.DataContracts;

namespace UiPath.OCR.Contracts.Extensions
{
    internal static class OCRResultExtensions
    {
        public static IEnumerable<KeyValuePair<Rectangle, string>> ToWordsCollection(this OCRResult ocrResult)
        {
            // A null or empty word array yields a single pair of Rectangle.Empty and the full
            // text, so the returned list is never empty.
            if (ocrResult.Words == null || !ocrResult.Words.Any())
            {
                return new List<KeyValuePair<Rectangle, string>>()
                {
                    new KeyValuePair<Rectangle, string>(Rectangle.Empty, ocrResult.Text),
                };
            }
            else
            {
                return ocrResult.Words.Select(w => new KeyValuePair<Rectangle, string>(w.PolygonPoints.ToRectangle(), w.Text)).ToList();
            }
        }
    }
}
