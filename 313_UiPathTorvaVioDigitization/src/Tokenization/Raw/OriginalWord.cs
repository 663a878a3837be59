/*
 * Keeps a word as received from its source, with its text, box and optional polygon. The text is
 * checked for null at construction, and only Polygon has a public setter.
 */
using System.Diagnostics;

using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.Raw
{
    [DebuggerDisplay("{Text}: {Box.Top} {Box.Left} {Box.Width} {Box.Height} {Context.Rotation}")]
    internal class OriginalWord
    {
        public OriginalWord(string text, Box box, Polygon polygon)
        {
            Check.NotNull(text, nameof(text));
            this.Text = text;
            this.Box = box;
            this.Polygon = polygon;
        }

        public string Text { get; private set; }

        public Box Box { get; private set; }

        public Polygon Polygon { get; set; }
    }
}
