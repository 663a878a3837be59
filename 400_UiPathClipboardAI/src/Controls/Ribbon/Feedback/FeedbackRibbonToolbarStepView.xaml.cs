/*
 * Code-behind that only loads the XAML-defined content and holds no logic.
 */
using System.Windows.Controls;

namespace UiPath.ClipboardAI.Controls.Ribbon.Feedback
{
    public partial class FeedbackRibbonToolbarStepView : UserControl
    {
        public FeedbackRibbonToolbarStepView()
        {
            InitializeComponent();
        }
    }
}
