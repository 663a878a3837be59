using System.Linq;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Checkboxes;

internal sealed partial class ImageCheckboxDetector
{
    /// <summary>
    /// Average height of the part's tokens (of its words when it has no tokens), in pixels of the
    /// rendered image.
    /// </summary>
    double GetAverageTokenSize()
    {
        var heights = _pagePart.Tokens.IsEmpty
            ? _pagePart.Words.Select(w => w.Box.Height)
            : _pagePart.Tokens.Select(t => t.Box.Height);
        return heights.Average() * _imageScaling;
    }
}
