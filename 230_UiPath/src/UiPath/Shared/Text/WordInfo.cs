using System.Drawing;

namespace UiPath.Shared.Text;

/// <summary>
/// Represents a general word with an area and an associated text. 
/// </summary>
internal class WordInfo : IWordInfo
{
    /// <summary>
    /// Constructor of WordInfo class
    /// </summary>
    /// <param name="text">associated text</param>
    /// <param name="area">rectangle area covering the word</param>
    public WordInfo(string text, Rectangle area)
    {
        Text = text;
        Area = area;
    }

    /// <summary>
    /// Text
    /// </summary>
    public string Text { get; }

    /// <summary>
    /// Rectangle area
    /// </summary>
    public Rectangle Area { get; }

    /// <inheritdoc/>
    public override string ToString()
    {
        // Text and area are set once in the constructor and never change, so a merge always
        // produces a new instance.
        return $"Text= {Text}, {Area}";
    }
}
