/*
 * Stores a text and its box on the page, used as a field's target or as one of its anchors. Both
 * values must be non-null.
 */
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Utils;

namespace UiPath.IntelligentOCR.Activities.DataExtraction.AnchorBased
{
    internal class DomElement
    {
        public string Text { get; }
        public Box Area { get; }

        public DomElement(string text, Box area)
        {
            Check.NotNull(text, nameof(text));
            Check.NotNull(area, nameof(area));

            Text = text;
            Area = area;
        }
    }
}
