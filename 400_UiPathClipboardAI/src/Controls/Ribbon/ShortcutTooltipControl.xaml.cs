/*
 * Code-behind that only loads the XAML-defined content, with no logic.
 */
using System.Windows.Controls;

namespace UiPath.ClipboardAI.Controls.Ribbon
{
    internal partial class ShortcutTooltipControl : UserControl
    {
        public ShortcutTooltipControl()
        {
            InitializeComponent();
        }
    }
}
