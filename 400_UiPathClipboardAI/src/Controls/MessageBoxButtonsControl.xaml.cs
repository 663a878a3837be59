/*
 * Code-behind for the message box buttons control; it only loads its XAML content.
 */
using System.Windows.Controls;

namespace UiPath.ClipboardAI.Controls
{
    /// <summary>
    /// Interaction logic for MessageBoxButtonsControl.xaml
    /// </summary>
    internal partial class MessageBoxButtonsControl : UserControl
    {
        public MessageBoxButtonsControl()
        {
            InitializeComponent();
        }
    }
}
