/*
 * Adapts an OCR delegate that returns word rectangles with their text into an IOcrEngine. Execute
 * runs the delegate on the high-resolution image and drops zero-sized words. It splits each kept
 * word's rectangle evenly into character boxes, then scales characters and words by the
 * high-res-to-original size ratio. The result carries score 1.0, rotation 0 and the original
 * image's width and height.
 */
namespace UiPath.IntelligentOCR.Digitization
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Drawing;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using UiPath.DocumentProcessing.Contracts;
    using UiPath.IntelligentOCR.Helpers;
    using UiPath.TorvaVio.ImageProcessing;
    using UiPath.TorvaVio.OCR;

    internal class BasicOcrEngineActivityWrapper : IOcrEngine
    {

        private readonly Func<Image, CancellationToken, Task<IEnumerable<KeyValuePair<Rectangle, string>>>> _ocrTask;

        public BasicOcrEngineActivityWrapper(Func<Image, CancellationToken, Task<IEnumerable<KeyValuePair<Rectangle, string>>>> ocrTask)
        {
            _ocrTask = ocrTask;
        }

        public async Task<OcrResult> Execute(OcrImage ocrImage, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            var highResImage = ocrImage.HighRes;
            var originalImageSize = ocrImage.OriginalImageSize;
            // Materialized because the word list is enumerated twice below.
            var words = (await _ocrTask(highResImage, token).ConfigureAwait(false)).ToArray();

            // For example, a 2000-pixel-wide high-res image of a 1000-pixel-wide page gives 2.0.
            float horizFactor = (float)highResImage.Width / originalImageSize.Width;
            float verticalFactor = (float)highResImage.Height / originalImageSize.Height;

            int wordIndex = 0;
            // wordIndex advances lazily, during ToImmutableArray, once per word that passes the
            // same filter and order as the words query, so each character's index matches its
            // word's position in wordsCollection.
            var characters = words.Where(c => c.Key.Width > 0 && c.Key.Height > 0)
                .SelectMany(kvp =>
                {
                    var word = kvp.Value;
                    var rectangle = kvp.Key;
                    return GetCharactersFromRectangle(rectangle, word, wordIndex++);
                })
                .Select(c => c.Scale(horizFactor, verticalFactor))
                .ToImmutableArray();

            var wordsCollection = words.Where(c => c.Key.Width > 0 && c.Key.Height > 0)
                .Select(w =>
                {
                    return new OcrWord(
                            w.Value,
                            w.Key.CreateBox(),
                            w.Key.CreatePolygon()
                            );
                })
                .Select(w => w.Scale(horizFactor, verticalFactor))
                .ToImmutableArray();

            return new OcrResult(
                characters: characters,
                words: wordsCollection,
                score: 1.0f,
                width: originalImageSize.Width,
                height: originalImageSize.Height,
                rotation: 0);
        }

        private static IEnumerable<OcrCharacter> GetCharactersFromRectangle(Rectangle rectangle, string text, int wordIndex)
        {
            var characters = new List<OcrCharacter>();

            float y = rectangle.Top;
            float left = rectangle.Left;
            float height = rectangle.Height == 0 ? float.Epsilon : rectangle.Height;
            // Width is split evenly per character: a 40-wide rectangle for "Name" gives four
            // 10-wide boxes at left, left+10, left+20 and left+30. Empty text divides by zero in
            // float, giving Infinity rather than throwing, and the loop adds nothing.
            float width = (rectangle.Width == 0 ? float.Epsilon : rectangle.Width) / text.Length;
            foreach (char c in text)
            {
                characters.Add(new OcrCharacter(c, y, left, width, height, wordIndex));

                left += width;
            }

            return characters;
        }
    }
}
