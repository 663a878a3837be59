/*
 * Code-behind for the offset editor view; it only loads the XAML-defined components.
 */
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.OffsetEditor
{
    /// <summary>
    /// Interaction logic for OffsetEditorControl.xaml
    /// </summary>
    public partial class OffsetEditorControl : UserControl
    {
        public OffsetEditorControl()
        {
            InitializeComponent();
        }
    }
}
