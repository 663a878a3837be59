using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.TorvaVio.ImageProcessing;
using UiPath.TorvaVio.OCR.OMR;

namespace UiPath.TorvaVio.OCR
{
    /// <summary>
    /// Merges detected checkboxes into an OCR character list. One instance is used for one Detect
    /// call, because the checkbox lists it keeps are emptied and filled during that call.
    /// </summary>
    internal sealed class OcrCheckboxDetector
    {
        /// <summary>
        /// Characters an OCR engine often reads from a box outline or from noise, so they are open
        /// to being replaced by a checkbox.
        /// </summary>
        private static readonly HashSet<char> s_problematicChars = new HashSet<char> { ' ', 'E', 'B', 'D', 'O', 'o', '0', 'C', 'I', 'l', '|', '1', 'L', 'H', 'X', 'x' };
        private readonly OcrImage _image;
        private readonly OcrResult _ocrResult;

        /// <summary>
        /// Checkboxes already emitted in place of a character; later characters overlapping any of
        /// them are dropped.
        /// </summary>
        private readonly List<OcrCharacter> _processedCheckboxes = new List<OcrCharacter>();

        // Checkboxes that do not overlap with characters from the ocr result
        private readonly List<OcrCharacter> _remainingCheckboxes = new List<OcrCharacter>();
        public OcrCheckboxDetector(OcrImage image, OcrResult ocrResult)
        {
            _image = image;
            _ocrResult = ocrResult;
        }

        /// <summary>
        /// Checkboxes are found on the high-res image and scaled back to original-image
        /// coordinates, the space the OCR characters use. For example, a 2000 px wide high-res copy
        /// of a 1000 px original gives a factor of 2.
        /// </summary>
        public ImmutableArray<OcrCharacter> Detect()
        {
            var highResImage = _image.HighRes;
            var originalImageSize = _image.OriginalImageSize;

            // conversion factors from highRes image to the original size
            var horizontalFactor = (float)highResImage.Width / originalImageSize.Width;
            var verticalFactor = (float)highResImage.Height / originalImageSize.Height;

            var detectedCheckboxes = DetectCheckboxes(horizontalFactor, verticalFactor)
                                        // making the bounding box bigger and more tolerance when detecting overlapping characters
                                        .Select(Inflate)
                                        .Select(c => c.Scale(horizontalFactor, verticalFactor))
                                        .ToList();

            // With no checkboxes the OCR characters are returned unchanged.
            if (detectedCheckboxes.Count == 0)
                return _ocrResult.Characters;

            _remainingCheckboxes.AddRange(detectedCheckboxes);

            var merged = Merge(_ocrResult.Characters);
            // Checkboxes that overlapped no character are appended after all the merged
            // characters.
            if (_remainingCheckboxes.Any())
                merged = merged.AddRange(_remainingCheckboxes);

            return merged;
        }

        private IReadOnlyList<OcrCharacter> DetectCheckboxes(float horizontalFactor, float verticalFactor)
        {
            return CheckboxDetector.DetectCheckboxes(_image.HighRes, _ocrResult, horizontalFactor, verticalFactor).Select(Map).ToList();
        }

        /// <summary>
        /// Characters keep their input order. Each checkbox is claimed by the first character it
        /// overlaps, so later characters never see it again.
        /// </summary>
        private ImmutableArray<OcrCharacter> Merge(IImmutableList<OcrCharacter> characters)
        {
            var builder = ImmutableArray.CreateBuilder<OcrCharacter>();
            foreach (var character in characters)
            {
                // If this character "overlaps" with checkboxes then merge or omit it
                var overlappingCheckboxes = GetAndRemoveOverlappingCheckboxes(character);

                if (overlappingCheckboxes.Any())
                {
                    var bestMatchCheckbox = GetBestCheckBoxMatch(overlappingCheckboxes);
                    // accept character recognition if there's a great character match
                    // because the page may contains checkbox-like images ( O C 0 ( | I l) )
                    if (Math.Abs(character.Context.Confidence - -1f) > float.Epsilon
                        && character.Context.Confidence > 0.55f
                        // accept character recognition if the confidence of the checkbox is not big enough
                        // overwise, there might be a case when two overlapping checkboxes are found
                        // => one is replaced with the character and the other is just checkbox
                        && bestMatchCheckbox.Context.Confidence < 0.92f
                        && !IsFalsePositiveCharacterRecognition(character, characters))
                    {
                        builder.Add(character);
                    }
                    else
                    {
                        // Other checkboxes that overlap this character but not the winning box are
                        // kept as separate boxes. Those overlapping the winner are dropped as
                        // duplicates.
                        var overlappingWithOtherCheckboxes = overlappingCheckboxes.Except(new[] { bestMatchCheckbox }).Where(c => !IsOverlapping(c, bestMatchCheckbox));
                        builder.Add(bestMatchCheckbox);
                        builder.AddRange(overlappingWithOtherCheckboxes);
                        _processedCheckboxes.AddRange(overlappingCheckboxes);
                    }
                }
                else if (!_processedCheckboxes.Exists(c => IsOverlapping(character, c)))
                {
                    // characters not overlapping with checkboxes are simply added to the resulting list
                    builder.Add(character);
                }
            }

            return builder.ToImmutable();
        }

        /// <summary>
        /// Takes the highest confidence and keeps the first one on a tie. The list must not be
        /// empty.
        /// </summary>
        private static OcrCharacter GetBestCheckBoxMatch(IReadOnlyList<OcrCharacter> overlappingCheckboxes)
        {
            var result = overlappingCheckboxes[0];
            foreach (var checkbox in overlappingCheckboxes)
            {
                if (result.Context.Confidence < checkbox.Context.Confidence)
                    result = checkbox;
            }
            return result;
        }

        /// <returns>
        /// True if the character is any of those: space, rectangle, missing right character or missing left character.
        /// These are false positive characters due to noise ( small lines ) that OCR engine recognize as valid characters.
        /// This scenario is visible only if one of the neighbours is a false positive too because it's uncommon to have noise only
        /// in 50% of the characters in the text
        /// </returns>
        private static bool IsFalsePositiveCharacterRecognition(OcrCharacter character, IImmutableList<OcrCharacter> characters)
        {
            // Other characters are never treated as false positives.
            if (!s_problematicChars.Contains(character.Char))
                return false;

            // Neighbours are on the same row (top within half the height) and within three widths
            // horizontally, excluding the character itself. For example, with width 10 and height
            // 20, the limits are 30 horizontally and 10 vertically.
            var nearby = characters
                .Where(c => Math.Abs(c.Top - character.Top) <= character.Height / 2.0f)
                .Where(c => (Math.Abs(c.Top - character.Top) > float.Epsilon || Math.Abs(c.Left - character.Left) > float.Epsilon) && Math.Abs(c.Left - character.Left) <= character.Width * 3.0f)
                .ToArray();

            var prevCharacter = nearby.Any(c => c.Left < character.Left) ? nearby.Where(c => c.Left < character.Left).OrderByDescending(c => c.Left).First() : (OcrCharacter?)null;
            var nextCharacter = nearby.Any(c => c.Left > character.Left) ? nearby.Where(c => c.Left > character.Left).OrderBy(c => c.Left).First() : (OcrCharacter?)null;

            // A missing or blank neighbour on either side suggests the character stands alone, as
            // a box would.
            if (prevCharacter == null || prevCharacter.Value.Char == ' ' || nextCharacter == null || nextCharacter.Value.Char == ' ')
                return true;

            // 'E' followed by 'I' or 'l' is taken as a box edge read as letters.
            if (character.Char == 'E')
            {
                if (nextCharacter.Value.Char == 'I' || nextCharacter.Value.Char == 'l')
                    return true;
            }

            return false;
        }

        private IReadOnlyList<OcrCharacter> GetAndRemoveOverlappingCheckboxes(OcrCharacter character)
        {
            var overlappingCheckboxes = new List<OcrCharacter>();
            // i is decremented after RemoveAt so the element shifted into slot i is not skipped.
            for (var i = 0; i < _remainingCheckboxes.Count; i++)
            {
                if (IsOverlapping(character, _remainingCheckboxes[i]))
                {
                    overlappingCheckboxes.Add(_remainingCheckboxes[i]);
                    _remainingCheckboxes.RemoveAt(i);
                    i--;
                    continue;
                }
            }

            return overlappingCheckboxes;
        }

        private static bool IsOverlapping(OcrCharacter character, OcrCharacter checkbox)
        {
            return character.IsOverlapping(checkbox, 0.2f);
        }

        /// <summary>
        /// Grows the box by 22% of its width on each side and 10% of its height above and below,
        /// clamping top and left at 0. For example, a 100x50 box at (10,10) becomes 144x60 at top
        /// 5, left 0. The width is enlarged by the full amount even when left was clamped.
        /// </summary>
        private static OcrCharacter Inflate(OcrCharacter character)
        {
            var hDelta = character.Width * 0.22f;
            var vDelta = character.Height * 0.1f;
            return new OcrCharacter(
                character.Char,
                Math.Max(0, character.Top - vDelta),
                Math.Max(0, character.Left - hDelta),
                character.Width + 2 * hDelta,
                character.Height + 2 * vDelta,
                character.WordIndex,
                character.Context
            );
        }

        /// <summary>
        /// 9746 and 9744 are the checked and unchecked ballot box symbols. Word index -1 marks the
        /// character as belonging to no word.
        /// </summary>
        private static OcrCharacter Map(Checkbox checkbox)
        {
            return new OcrCharacter(
                checkbox.IsChecked ? (char)9746 : (char)9744,
                checkbox.Rectangle.Top,
                checkbox.Rectangle.Left,
                checkbox.Rectangle.Width,
                checkbox.Rectangle.Height,
                -1,
                new OcrContext(checkbox.Confidence)
            );
        }
    }
}
