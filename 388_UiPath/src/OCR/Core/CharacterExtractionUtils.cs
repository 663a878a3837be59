/*
 * Spreads a word's bounding rectangle evenly over its characters, giving each character an equal
 * slice along the reading direction set by the rotation. The first switch places the first slice,
 * and the loop then shifts it by one slice per character, so the returned list follows the order
 * of the text. An optional trailing space gets the slice right after the last character.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using NLog;
using UiPath.Vision.OCR.Engine;

namespace UiPath.OCR.Core
{
    internal static class CharacterExtractionUtils
    {
        private const char EmptySpace = ' ';

        /// <summary>
        /// Returns an empty list for null or whitespace-only text, even when addSpace is true.
        /// Every character carries wordIndex so it can be grouped back to its word.
        /// </summary>
        public static List<VisionCharacter> GetCharactersFromWordAndRectangle(string text, RectangleF wordRectangle, int wordIndex,
            OCRRotation rotation, bool addSpace = false)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return new List<VisionCharacter>();
            }

            var characters = new List<VisionCharacter>();

            //this is the case for the xml generated from mapping images
            if (wordRectangle == RectangleF.Empty)
            {
                return text.Select(c => new VisionCharacter { Character = c, Box = RectangleF.Empty, WordIndex = wordIndex }).ToList();
            }

            float charWidth, left, top, right, bottom;

            // charWidth is the word's extent along the text direction divided by the character
            // count. For Rotated90 with a height of 80 and "abcd", charWidth is 20 and the first
            // slice starts at Top + 60, the bottom slot, because that text runs upward. Rotated180
            // likewise starts at the rightmost slot.
            switch (rotation)
            {
                case OCRRotation.Rotated90:
                    charWidth = wordRectangle.Height / text.Length;
                    left = wordRectangle.Left;
                    top = wordRectangle.Top + (text.Length - 1) * charWidth;
                    right = wordRectangle.Right;
                    bottom = top + charWidth;
                    break;
                case OCRRotation.Rotated180:
                    charWidth = wordRectangle.Width / text.Length;
                    left = wordRectangle.Left + (text.Length - 1) * charWidth;
                    top = wordRectangle.Top;
                    right = left + charWidth;
                    bottom = wordRectangle.Bottom;
                    break;
                case OCRRotation.Rotated270:
                    charWidth = wordRectangle.Height / text.Length;
                    left = wordRectangle.Left;
                    top = wordRectangle.Top;
                    right = wordRectangle.Right;
                    bottom = top + charWidth;
                    break;
                default:
                    charWidth = wordRectangle.Width / text.Length;
                    left = wordRectangle.Left;
                    top = wordRectangle.Top;
                    right = left + charWidth;
                    bottom = wordRectangle.Bottom;
                    break;
            }

            foreach (var c in text)
            {
                try
                {
                    // Inferring character rectangles. Sadly Google does not return the exact character rectangles.
                    var charRectangle = RectangleF.FromLTRB(left, top, right, bottom);
                    // The box for this character is captured before the bounds move, so after the
                    // loop left/top/right/bottom already describe the slot following the last
                    // character.
                    switch (rotation)
                    {
                        case OCRRotation.Rotated90:
                            top -= charWidth;
                            bottom -= charWidth;
                            break;
                        case OCRRotation.Rotated180:
                            left -= charWidth;
                            right -= charWidth;
                            break;
                        case OCRRotation.Rotated270:
                            top += charWidth;
                            bottom += charWidth;
                            break;
                        default:
                            left += charWidth;
                            right += charWidth;
                            break;
                    }
                    characters.Add(new VisionCharacter(c, charRectangle, wordIndex: wordIndex));
                }
                catch (Exception ex)
                {
                    // A character whose box fails to build is logged and left out, so the list can
                    // be shorter than the text.
                    LogManager.GetCurrentClassLogger().Warn(ex, "GetCharactersFromWordAndRectangle");
                }
            }

            if (addSpace)
            {
                // With the default rotation, a width of 100 and "abcd", the slices are 0–25,
                // 25–50, 50–75 and 75–100. The space gets 100–125, outside the word rectangle.
                var charRectangle = RectangleF.FromLTRB(left, top, right, bottom);
                var spaceCharacter = new VisionCharacter(EmptySpace, charRectangle, wordIndex: wordIndex);
                characters.Add(spaceCharacter);
            }

            return characters;
        }
    }
}
