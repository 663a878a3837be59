/*
 * Represents one text line as an immutable, non-empty run of words whose box is computed once in
 * the constructor from the words. Rotate rebuilds the line from rotated words, so the box is
 * recomputed from the transformed coordinates. BuildText flattens the words of several lines into
 * one space-separated string.
 */
using System.Collections.Immutable;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Linq;

using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM
{
    [DebuggerDisplay("{Debug.Print(Words)}")]
    internal struct Line
    {
        public readonly Box Box;

        public readonly ImmutableArray<LineWord> Words;

        public readonly int Number;

        public Line(ImmutableArray<LineWord> words, int number)
        {
            // A default or empty array throws, so every Line holds at least one word.
            if (words.IsDefaultOrEmpty)
            {
                throw new System.ArgumentException("words array must not be empty", "words");
            }

            this.Words = words;
            this.Box = FastBoxUnion.Union(this.Words);
            this.Number = number;
        }

        public Line Rotate(Matrix matrix)
        {
            return new Line(ImmutableArray.CreateRange(this.Words, (s, m) => s.Rotate(m), matrix), this.Number);
        }

        public static string BuildText(ImmutableArray<Line> lines)
        {
            var stringBuilder = StringBuilderCache.Acquire();
            foreach (var word in lines.SelectMany(_ => _.Words))
            {
                stringBuilder.Append(' ').Append(word.Text);
            }

            // Each word is preceded by a space, so the single leading space is trimmed: words
            // "Net" and "due" give " Net due", then "Net due".
            return StringBuilderCache.GetStringAndRelease(stringBuilder).TrimStart(' ');
        }
    }
}
