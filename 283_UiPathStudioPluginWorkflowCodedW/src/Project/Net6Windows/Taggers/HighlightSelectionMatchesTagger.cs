using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Taggers;

/// <summary>
/// Represents a tagger that highlights the other occurrences of the selected text, with the
/// reference highlight tags of the theme.
/// </summary>
public class HighlightSelectionMatchesTagger : CollectionTagger<IClassificationTag>
{
    public HighlightSelectionMatchesTagger(ICodeDocument document) :
        base(nameof(HighlightSelectionMatchesTagger), null, document, true)
    { }

    /// <summary>
    /// Adds a range to be highlighted; an empty range adds no tag. Only the exact string "Light"
    /// picks the light tag.
    /// </summary>
    public void HighlightRange(TextSnapshotRange snapshotRange, string theme)
    {
        if (snapshotRange.IsZeroLength)
        {
            return;
        }

        var versionRange = snapshotRange.ToVersionRange(TextRangeTrackingModes.Preferred);
        IClassificationTag tag = theme == "Light" ? new HighlightReferencesLightTag() : new HighlightReferencesDarkTag();
        Add(new TagVersionRange<IClassificationTag>(versionRange, tag));
    }
}
