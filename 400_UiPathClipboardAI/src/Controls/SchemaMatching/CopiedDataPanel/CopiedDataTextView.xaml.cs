/*
 * Code-behind that only loads the XAML-defined content and holds no logic.
 */
using System.Windows.Controls;

namespace UiPath.ClipboardAI.Controls.SchemaMatching.CopiedDataPanel
{
    internal partial class CopiedDataTextView : UserControl
    {
        public CopiedDataTextView()
        {
            InitializeComponent();
        }
    }
}
