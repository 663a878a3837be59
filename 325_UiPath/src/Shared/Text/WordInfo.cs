/*
 * An immutable word holding its text and bounding rectangle, the concrete IWordInfo that
 * TextMerger builds and returns. ToString prints both.
 */
using System.Drawing;

namespace UiPath.Shared.Text
{
    public class WordInfo : IWordInfo
    {
        public WordInfo(string text, Rectangle area)
        {
            Text = text;
            Area = area;
        }

        public string Text { get; }
        public Rectangle Area { get; }

        public override string ToString()
        {
            return $"Text= {Text}, {Area}";
        }
    }
}
