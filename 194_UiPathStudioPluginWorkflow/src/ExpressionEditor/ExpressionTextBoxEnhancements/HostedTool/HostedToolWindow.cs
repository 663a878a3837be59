/*
 * Shows a modal dialog whose body is UI supplied by a hosted expression tool. ShowHostedTool
 * builds the window from the tool's content, then builds the view model and initializes it with
 * the current expression, and finally hands both to the window factory. The window adds
 * Enter-to-confirm and sizes itself to the hosted content.
 */
using System;
using System.Windows;

using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Activities.Contracts.Services;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Editors;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.HostedTool
{
    ///<summary>
    /// This window hosts an Expression editor UI that can be provided by the user code
    ///</summary>
    public class HostedToolWindow : ExpressionToolWindow
    {
        public HostedToolWindow(object content)
            : base(content)
        {
        }

        public static void ShowHostedTool(IWindowFactory windowFactory, HostedExpressionTool expressionTool, Action<string, Type> setExpressionCallback, UiPathExpression tokenizedExpression)
        {
            var window = new HostedToolWindow(expressionTool.Content);
            var viewModel = new HostedToolWindowViewModel(expressionTool, setExpressionCallback);

            viewModel.Initialize(tokenizedExpression);

            windowFactory.ShowDialog(window, viewModel);
        }

        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Enter confirms only while OK is enabled. Focus moves to OK first, so the hosted
            // control loses focus before OK_Click runs, and the key is then marked handled.
            if (e.Key == System.Windows.Input.Key.Return && OKButton.IsEnabled)
            {
                OKButton.Focus();
                OK_Click(this, null);
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }
        
        protected override bool ShouldSizeToContent => true;
    }
}
