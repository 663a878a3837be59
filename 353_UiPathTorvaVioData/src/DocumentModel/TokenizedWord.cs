/*
 * Represents one token with its box, an optional polygon, its text and start offset in the
 * document text, OCR confidence, visual line number and text type. Instances are immutable:
 * rotating, de-rotating and scaling each return a new word with the same text data and transformed
 * geometry. Equality uses offset, text and box, while the hash uses text alone, which stays
 * consistent because equal words always share text.
 */
using System;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.DocumentModel
{
    /// <summary>
    /// The debugger shows only the word's text.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Text}")]
    internal sealed class TokenizedWord
    {
        public readonly Box Box;
        public readonly Polygon Polygon;
        public readonly int IndexInText;
        public readonly float OcrConfidence;
        public readonly string Text;
        public readonly int VisualLineNumber;
        public readonly TextType TextType;

        public TokenizedWord(Box box, Polygon polygon, string text, int indexInText, float ocrConfidence, int visualLineNumber, TextType textType = TextType.Unknown)
        {
            // Empty text is rejected because range filters use Text.Length as the word's span.
            Check.Condition(!string.IsNullOrEmpty(text), $"Word text cannot be null or empty");
            Check.Positive(indexInText, nameof(indexInText));
            // The absolute-value check accepts any value from -1 to 1, so -0.5 passes and 1.2
            // fails. NaN also fails, because the comparison with NaN is false.
            Check.Condition(Math.Abs(ocrConfidence) <= 1, $"OcrConfidence must be in [-1,1] interval");
            Box = box;
            Polygon = polygon;
            Text = text;
            IndexInText = indexInText;
            OcrConfidence = ocrConfidence;
            VisualLineNumber = visualLineNumber;
            TextType = textType;
        }

        public override bool Equals(object obj)
        {
            var other = obj as TokenizedWord;

            if (other == null)
            {
                return false;
            }

            // Words at the same offset with the same text but different boxes are not equal.
            return other.IndexInText == IndexInText && other.Text == Text && other.Box.Equals(Box);
        }

        public override int GetHashCode() => Text.GetHashCode();

        public TokenizedWord Rotate(Rotation rotation, Box pageSize)
        {
            // The page width and height are passed as doubles for the box but cast to float for
            // the polygon. A null polygon stays null through the null-conditional call.
            return new TokenizedWord(Box.Rotate(rotation, pageSize.Width, pageSize.Height), Polygon?.Rotate(rotation, (float)pageSize.Width, (float)pageSize.Height), Text, IndexInText, OcrConfidence, VisualLineNumber, TextType);
        }

        public TokenizedWord DeRotate(Rotation rotation, Box pageSize)
        {
            // This mirrors Rotate and uses the same page-size arguments, so both transforms work
            // in the same coordinate frame.
            return new TokenizedWord(Box.DeRotate(rotation, pageSize.Width, pageSize.Height), Polygon?.DeRotate(rotation, (float)pageSize.Width, (float)pageSize.Height), Text, IndexInText, OcrConfidence, VisualLineNumber, TextType);
        }

        public TokenizedWord Scale(double factor)
        {
            // The box is scaled equally on both axes, and the polygon gets the factor cast to
            // float.
            return new TokenizedWord(Box.Scale(factor, factor), Polygon?.Scale((float)factor), Text, IndexInText, OcrConfidence, VisualLineNumber, TextType);
        }
    }
}
