using UiPath.Semantic.Activities.Contracts.Models;
using UiPath.Semantic.Activities.Contracts.Services;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Extensions;

internal static class RawUiNodeElementExtensions
{
    /// <summary>
    /// The element's anchor, the anchor's anchor and so on, those that stand on UI nodes (each once).
    /// </summary>
    public static IReadOnlyList<IRawUiNodeElement> GetAnchors(this IRawUiNodeElement? element)
    {
        var anchors = new List<IRawUiNodeElement>();
        var anchor = element?.Anchor as IRawUiNodeElement;
        while (anchor != null && !anchors.Contains(anchor) && anchor != element)
        {
            if (anchor.Node != null)
            {
                anchors.Add(anchor);
            }

            anchor = anchor.Anchor as IRawUiNodeElement;
        }

        return anchors;
    }

    /// <summary>The page element as the data collection describes it (its anchor one level deep).</summary>
    public static DOMElement ToDOMElement(this DOMRawUiNodeElement element) => ExtractorService.ToDOMElement(element);
}
