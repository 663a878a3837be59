/*
 * Code-behind for the code generation dialog. The button closes the dialog with a true
 * DialogResult. On load, the prompt box takes focus with the caret after any prefilled text, so
 * typing continues that text.
 */
using System.Windows;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Views
{
    /// <summary>
    /// Interaction logic for CodeGenerationWindow.xaml
    /// </summary>
    public partial class CodeGenerationWindow : Window
    {
        public CodeGenerationWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CodeGenerationWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            GenerateCodePromptText.Focus();
            GenerateCodePromptText.CaretIndex = GenerateCodePromptText.Text.Length;
        }
    }
}
