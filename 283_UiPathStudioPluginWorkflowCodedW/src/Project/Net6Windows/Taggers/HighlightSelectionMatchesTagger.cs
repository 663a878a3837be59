using ActiproSoftware.Text;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Taggers;

/// <summary>
/// Represents a tagger that highlights the other occurrences of the selected text, with the
/// reference highlight tags of the theme.
/// </summary>
public class HighlightSelectionMatchesTagger : HighlightReferencesTagger
{
    public HighlightSelectionMatchesTagger(ICodeDocument document) :
        base(nameof(HighlightSelectionMatchesTagger), document)
    { }
}
