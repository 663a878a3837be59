/*
 * Flags for DOM extraction: highlighting and full extraction default off; every anchor kind, CV
 * element detection and groups default on; web attributes default to tag, type, class.
 */
namespace UiPath.Semantic.Activities.Models;

internal class DOMSettings
{
    public bool HighlightElements { get; set; }

    public bool EnableFullExtraction { get; set; }

    public bool EnableAutoAnchors { get; set; } = true;

    public bool EnableGeometricAnchors { get; set; } = true;

    public bool EnableDOMRelationsAnchors { get; set; } = true;

    public bool EnableCVElementDetection { get; set; } = true;

    public bool EnableGroups { get; set; } = true;

    public string[] WebAttributes { get; set; } = new[] { "tag", "type", "class" };
}
