namespace UiPath.ClipboardAI.Controls.SchemaMatching;

/// <summary>
/// One row of the mapper: a matching entry.
/// </summary>
internal partial class MatchingEntryControl
{
    public MatchingEntryControl()
    {
        InitializeComponent();
    }
}
