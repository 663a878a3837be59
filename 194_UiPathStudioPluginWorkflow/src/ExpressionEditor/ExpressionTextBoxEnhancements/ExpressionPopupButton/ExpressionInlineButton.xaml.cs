/*
 * Code-behind for a XAML decorator control on the expression editor. The constructor only loads
 * the markup, and Activate is overridden to do nothing.
 */
using System.Activities.Presentation.Model;
using System.Windows;
using System.Windows.Controls;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public partial class ExpressionInlineButton : ExpressionEditorDecoratorControl
    {
        public ExpressionInlineButton()
        {
            InitializeComponent();
        }

        public override void Activate()
        {
        }
    }
}
