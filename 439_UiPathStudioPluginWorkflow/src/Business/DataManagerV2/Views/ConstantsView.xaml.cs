/*
 * Code-behind for the constants view. It writes a few keystrokes straight into the default-value
 * expression editor as text, and moves focus back to the scope popup button once its popup closes.
 */
using System.Activities.Presentation.View;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor;

namespace UiPath.Studio.Plugin.Workflow.Business.DataManagerV2.Views;

/// <summary>
/// Interaction logic for ConstantsView.xaml
/// </summary>
public partial class ConstantsView
{
    public ConstantsView() => InitializeComponent();

    /// <summary>
    /// Space and the numeric keypad's divide, add, multiply and subtract keys are inserted as
    /// literal characters, replacing the current selection in the editor's active view; any other
    /// key passes on untouched.
    /// </summary>
    private void DefaultValueEtb_OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        void HandleKey(string key)
        {
            // Casts assume the sender is an ExpressionTextBox whose service and editor instance
            // have these concrete types; any other shape throws InvalidCastException.
            var editor = (IExtendedExpressionEditorService)((ExpressionTextBox)sender).ExpressionEditorService;
            var editorInstance = (ExpressionEditorInstance)editor.EditorInstance;
            editorInstance.Editor.ActiveView.ReplaceSelectedText(
                TextChangeTypes.Replace,
                key,
                new EditorViewTextChangeOptions { OffsetDelta = TextChangeOffsetDelta.SequentialOnly });
            // Marking the preview event handled stops the key from reaching later handlers, so the
            // character is inserted exactly once.
            e.Handled = true;
        }

        switch (e.Key)
        {
            case Key.Space:
                HandleKey(" ");
                break;
            case Key.Divide:
                HandleKey("/");
                break;
            case Key.Add:
                HandleKey("+");
                break;
            case Key.Multiply:
                HandleKey("*");
                break;
            case Key.Subtract:
                HandleKey("-");
                break;
        }
    }

    /// <summary>
    /// We need this to avoid losing the focus when the scope button is clicked lik: Constant (|) -> Constant (Select) is scope
    /// </summary>
    private void ScopeButton_PopupClosed(object sender, RoutedEventArgs e)
    {
        // Any sender other than a PopupButton is ignored.
        if (sender is PopupButton popupButton)
            popupButton.Focus();
    }
}
