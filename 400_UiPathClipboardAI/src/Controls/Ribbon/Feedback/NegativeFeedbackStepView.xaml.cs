/*
 * Loads the XAML content and, once the feedback text box has loaded, moves keyboard focus into it
 * so the user can type at once.
 */
using System.Windows;
using System.Windows.Controls;
using UiPath.ClipboardAI.ViewModels.Ribbon;
using UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Feedback;

namespace UiPath.ClipboardAI.Controls.Ribbon.Feedback
{
    internal partial class NegativeFeedbackStepView : UserControl
    {
        public NegativeFeedbackStepView()
        {
            InitializeComponent();
        }

        private void OnTextboxLoaded(object sender, RoutedEventArgs e)
        {
            RefFeedbackTextbox.Focus();
        }
    }
}
