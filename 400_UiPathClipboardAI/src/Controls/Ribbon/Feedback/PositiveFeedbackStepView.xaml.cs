/*
 * Loads the positive feedback step's markup and adds no other logic.
 */
namespace UiPath.ClipboardAI.Controls.Ribbon.Feedback;

internal partial class PositiveFeedbackStepView
{
    public PositiveFeedbackStepView()
        => InitializeComponent();
}
