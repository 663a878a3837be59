/*
 * Immutable holder for one OCR pass: recognized characters and words, plus the overall score (as
 * Confidence), the page width and height, and the rotation (as SkewAngle).
 */
using System.Collections.Immutable;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.ImageProcessing;

namespace UiPath.TorvaVio.OCR
{
    internal sealed class OcrResult
    {
        public readonly ImmutableArray<OcrCharacter> Characters;
        public readonly ImmutableArray<OcrWord> Words;
        public readonly float Confidence;
        public readonly float Height;
        public readonly float SkewAngle;
        public readonly float Width;

        public OcrResult(ImmutableArray<OcrCharacter> characters, ImmutableArray<OcrWord> words, float score, float width, float height, float rotation)
        {
            Check.NotNull(characters, nameof(characters));
            // A default ImmutableArray throws when it is enumerated, so an uninitialized words
            // argument is replaced with an empty array.
            if (words.IsDefault)
            {
                words = ImmutableArray.Create<OcrWord>();
            }

            Words = words;
            Characters = characters;
            Confidence = score;
            Width = width;
            Height = height;
            SkewAngle = rotation;
        }
    }
}
