/*
 * Opens the text composer control in a 600 by 300 tool window and closes the window when Escape is
 * released.
 */
using System.Windows;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Editors;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer
{
    public class TextComposerWindow : ExpressionToolWindow
    {
        protected override object GetContent()
        {
            return new TextComposerControl();
        }

        protected override int DesiredWidth { get; } = 600;

        protected override int DesiredHeight { get; } = 300;

        public TextComposerWindow()
        {
            PreviewKeyUp += TextComposerWindow_PreviewKeyUp;
        }

        /// <summary>
        /// Handling the tunneling PreviewKeyUp event lets the window see Escape before child
        /// controls such as the editor handle the key.
        /// </summary>
        private void TextComposerWindow_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                this.Close();
            }
        }
    }
}
