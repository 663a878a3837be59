/*
 * Immutable pairing of a word's text with its pixel rectangle; the concrete IWordInfo that
 * TextMerger creates and returns.
 */
using System.Drawing;

namespace UiPath.Shared.Text
{
    public class WordInfo : IWordInfo
    {
        public WordInfo(string text, Rectangle area)
        {
            this.Text = text;
            this.Area = area;
        }

        public string Text { get; }

        public Rectangle Area { get; }

        public override string ToString() => $"Text= {this.Text}, {this.Area}";
    }
}
