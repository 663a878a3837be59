/*
 * Code-behind for a WPF user control; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace UiPath.Studio.ObjectBrowser.Views.Dialogs
{
    public partial class AddOrEditScreenUserControl : UserControl
    {
        /// <summary>
        /// Wpf user control
        /// </summary>
        public AddOrEditScreenUserControl()
        {
            InitializeComponent();
        }
    }
}
