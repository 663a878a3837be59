/*
 * Dialog hosting the numeric editor control, where pressing and then releasing Enter inside the
 * content clicks OK.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Editors;


namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.NumericEditor
{
    public class NumericEditorWindow : ExpressionToolWindow
    {
        protected override object GetContent()
        {
            return new NumericEditorControl();
        }

        public NumericEditorWindow()
            : base()
        {
            ContentHost.PreviewKeyUp += NumericEditor_PreviewKeyUp;
            ContentHost.PreviewKeyDown += NumericEditor_PreviewKeyDown;
        }

        private void NumericEditor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The key-down is swallowed and its sender remembered; OK is clicked on key-up.
                LastEnterKeyDownSender = sender;
                e.Handled = true;
            }
        }

        private void NumericEditor_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Only a key-up from the same sender as the last Enter key-down clicks OK, so an Enter
            // pressed elsewhere and released here does nothing. The remembered sender is reset
            // after every key-up.
            if (e.Key == Key.Return && LastEnterKeyDownSender == sender)
            {
                OKButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                e.Handled = true;
            }

            LastEnterKeyDownSender = null;
            base.OnPreviewKeyDown(e);
        }

        protected override int DesiredWidth { get; } = 300;

        protected override int DesiredHeight { get; } = 180;
    }
}
