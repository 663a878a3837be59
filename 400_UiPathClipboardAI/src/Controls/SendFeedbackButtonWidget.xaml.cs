/*
 * Code-behind for the send-feedback button widget; it only loads its XAML.
 */
using System.Windows.Controls;

namespace UiPath.ClipboardAI.Controls;

internal partial class SendFeedbackButtonWidget
{
    public SendFeedbackButtonWidget()
    {
        InitializeComponent();
    }
}
