/*
 * Loads the markup for a history entry preview and adds no other logic.
 */
namespace UiPath.ClipboardAI.Controls.Ribbon.DefaultStep;

internal partial class HistoryEntryPreviewControl
{
    public HistoryEntryPreviewControl()
        => InitializeComponent();
}
