/*
 * Code-behind that only loads the XAML-defined content and holds no logic.
 */
using System.Windows.Controls;

namespace UiPath.ClipboardAI.Controls.Ribbon
{
    internal partial class RibbonToolbarDynamicIslandControl : UserControl
    {
        public RibbonToolbarDynamicIslandControl()
        {
            InitializeComponent();
        }
    }
}
