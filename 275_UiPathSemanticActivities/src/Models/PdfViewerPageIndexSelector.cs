/*
 * One page-index selector, with flags for finding all matches and for ensuring visibility, and the
 * attribute to read.
 */
namespace UiPath.Semantic.Activities.Models;

internal class PdfViewerPageIndexSelector
{
    public string Selector { get; init; }

    public bool FindAll { get; init; }

    public bool EnsureVisibilityByAAState { get; init; }

    public bool EnsureVisibility { get; init; }

    public string Attribute { get; init; }
}
