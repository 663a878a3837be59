/*
 * A WPF user control whose code-behind only loads its markup through InitializeComponent when
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;
using UiPath.ClipboardAI.ViewModels;
using UiPath.UIAutomationNext.Activities.Design.Services;

namespace UiPath.ClipboardAI.Controls
{
    /// <summary>
    /// Interaction logic for FeedbackButtonsWidget.xaml
    /// </summary>
    internal partial class FeedbackButtonsWidget : UserControl
    {
        public FeedbackButtonsWidget()
        {
            InitializeComponent();
        }
    }
}
