/*
 * Code-behind that only loads the XAML-defined content and holds no logic.
 */
using System.Windows.Controls;

namespace UiPath.ClipboardAI.Controls.SchemaMatching
{
    internal partial class UnstructuredSourceControl : UserControl
    {
        public UnstructuredSourceControl()
        {
            InitializeComponent();
        }
    }
}
