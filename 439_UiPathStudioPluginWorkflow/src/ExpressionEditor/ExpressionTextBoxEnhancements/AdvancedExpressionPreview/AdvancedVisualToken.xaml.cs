/*
 * Code-behind for the visual token control that shows one expression preview; it keeps the
 * VisualTokenViewModel assigned as its DataContext so callers can read the token's raw and preview
 * text.
 */
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.AdvancedExpressionPreview
{
    /// <summary>
    /// Interaction logic for AdvancedVisualToken.xaml
    /// </summary>
    public partial class AdvancedVisualToken : UserControl
    {
        public VisualTokenViewModel TokenViewModel { get; private set; }

        public AdvancedVisualToken()
        {
            InitializeComponent();
            DataContextChanged += TextComposerVisualToken_DataContextChanged;
        }

        private void TextComposerVisualToken_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Other DataContext values are ignored and leave the previous model in place.
            if (e.NewValue is VisualTokenViewModel tokenViewModel)
            {
                TokenViewModel = tokenViewModel;
            }
        }
    }
}
