using System;

namespace UiPath.TorvaVio.OCR
{
    /// <summary>
    /// One recognized character (or detected checkbox) with its box in image coordinates, the index
    /// of its word (-1 for none) and its recognition context.
    /// </summary>
    internal readonly struct OcrCharacter
    {
        public readonly char Char;
        public readonly float Top;
        public readonly float Left;
        public readonly float Width;
        public readonly float Height;
        public readonly int WordIndex;
        public readonly OcrContext Context;

        public OcrCharacter(char @char, float top, float left, float width, float height, int wordIndex, OcrContext context = null)
        {
            Char = @char;
            Top = top;
            Left = left;
            Width = width;
            Height = height;
            WordIndex = wordIndex;
            Context = context ?? OcrContext.None;
        }

        /// <summary>
        /// Divides the box by the factors, taking it from a scaled image back to the original: with
        /// factors of 2, a box at (20, 40) of 10x10 becomes (10, 20) of 5x5.
        /// </summary>
        public OcrCharacter Scale(float horizontalFactor, float verticalFactor)
        {
            return new OcrCharacter(Char, Top / verticalFactor, Left / horizontalFactor, Width / horizontalFactor, Height / verticalFactor, WordIndex, Context);
        }

        /// <summary>
        /// True when the two boxes share more than the given part of the smaller box's area.
        /// </summary>
        public bool IsOverlapping(OcrCharacter other, float minOverlap)
        {
            var width = Math.Min(Left + Width, other.Left + other.Width) - Math.Max(Left, other.Left);
            var height = Math.Min(Top + Height, other.Top + other.Height) - Math.Max(Top, other.Top);
            if (width <= 0 || height <= 0)
            {
                return false;
            }

            var smallerArea = Math.Min(Width * Height, other.Width * other.Height);
            return width * height > minOverlap * smallerArea;
        }
    }
}
