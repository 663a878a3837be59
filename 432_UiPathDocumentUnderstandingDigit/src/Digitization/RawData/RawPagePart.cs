using System.Collections.Immutable;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.RawData
{
    /// <summary>
    /// A token as read from the page: its text and where it stands (pixels of the rendered page).
    /// </summary>
    internal class RawToken
    {
        public string Text { get; }
        public Box Box { get; }

        public RawToken(string text, Box box)
        {
            Text = text;
            Box = box;
        }
    }

    /// <summary>
    /// A word of the page and the tokens it is made of.
    /// </summary>
    internal class RawWord
    {
        public string Text { get; }
        public Box Box { get; }
        public ImmutableArray<RawToken> Tokens { get; }

        public RawWord(string text, Box box, ImmutableArray<RawToken> tokens)
        {
            Text = text;
            Box = box;
            Tokens = tokens;
        }
    }

    /// <summary>
    /// One region of a page with the words and tokens read in it.
    /// </summary>
    internal class RawPagePart
    {
        public ImmutableArray<RawWord> Words { get; }
        public ImmutableArray<RawToken> Tokens { get; }

        public RawPagePart(ImmutableArray<RawWord> words, ImmutableArray<RawToken> tokens)
        {
            Words = words.IsDefault ? ImmutableArray<RawWord>.Empty : words;
            Tokens = tokens.IsDefault ? ImmutableArray<RawToken>.Empty : tokens;
        }
    }

    /// <summary>
    /// A checkbox found on a page: its state, bounding box, outline and how sure the detector is.
    /// </summary>
    public class RawCheckbox
    {
        public bool IsChecked { get; }
        public Box Box { get; }
        public Polygon Polygon { get; }
        public float Confidence { get; }

        public RawCheckbox(bool isChecked, Box box, Polygon polygon, float confidence)
        {
            IsChecked = isChecked;
            Box = box;
            Polygon = polygon;
            Confidence = confidence;
        }
    }

    /// <summary>
    /// A table found on a page, as the cells' boxes row by row.
    /// </summary>
    internal class RawTable
    {
        public Box Box { get; }
        public ImmutableArray<ImmutableArray<Box>> Cells { get; }

        public RawTable(Box box, ImmutableArray<ImmutableArray<Box>> cells)
        {
            Box = box;
            Cells = cells;
        }
    }
}
