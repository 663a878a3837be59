/*
 * A text token with its box on a template page; the text may be empty but not null, and the box
 * must not be empty.
 */
using System.Diagnostics;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.Storage.Model
{
    [DebuggerDisplay("{Text}")]
    internal class TokenTemplate
    {
        public string Text { get; }
        public Box Box { get; }

        public TokenTemplate(string text, Box box)
        {
            Check.NotNull(text, nameof(text));
            Check.Condition(!box.IsEmpty, nameof(box));
            Text = text;
            Box = box;
        }
    }
}
