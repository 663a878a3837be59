/*
 * A word's text and bounding rectangle, the unit that TextMerger sorts, joins and returns.
 */
using System.Drawing;

namespace UiPath.Shared.Text
{
    public interface IWordInfo
    {
        string Text { get; }
        Rectangle Area { get; }
    }
}
