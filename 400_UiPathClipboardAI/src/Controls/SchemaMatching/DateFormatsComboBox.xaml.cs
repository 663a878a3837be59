/*
 * Handles the drop-downs of the date-format combo box. Opening one marks the bound
 * SourceDateFormatsViewModel as having had user interaction. The enclosing entry's tooltip is off
 * while the list is open and back on when it closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using UiPath.ClipboardAI.ViewModels;
using UiPath.Shared.Recorder.Design.Extensions;

namespace UiPath.ClipboardAI.Controls.SchemaMatching;

internal partial class DateFormatsComboBox
{
    public DateFormatsComboBox()
    {
        InitializeComponent();
    }

    private void OnDateFormatDropDownOpened(object sender, EventArgs e)
    {
        ((SourceDateFormatsViewModel)DataContext).HadUserInteraction = true;
        SetIsToolTipEnabled(sender, false);
    }

    private void OnDateFormatDropDownClosed(object sender, EventArgs e)
    {
        SetIsToolTipEnabled(sender, true);
    }

    private static void SetIsToolTipEnabled(object sender, bool isEnabled)
    {
        // Looks up the MatchingEntryControl parent of the combo box and toggles the tooltip on
        // that control, not on the combo box.
        var entryControl = ((FrameworkElement)sender).GetParent<MatchingEntryControl>();
        ToolTipService.SetIsEnabled(entryControl, isEnabled);
    }
}
