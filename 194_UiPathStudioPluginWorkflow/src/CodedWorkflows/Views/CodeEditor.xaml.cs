using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Views
{
    /// <summary>
    /// Interaction logic for CodeEditor.xaml
    /// </summary>
    public partial class CodeEditor : UserControl
    {
        public CodeEditor()
        {
            // The symbol selector binds to the editor by element name, so renaming SyntaxEditor in
            // XAML breaks the binding.
            InitializeComponent();
        }
    }
}
