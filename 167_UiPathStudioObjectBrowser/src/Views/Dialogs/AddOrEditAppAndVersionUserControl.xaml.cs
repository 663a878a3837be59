/*
 * Code-behind for a WPF user control; its constructor only loads the content defined in XAML.
 */
using System.Windows.Controls;

namespace UiPath.Studio.ObjectBrowser.Views.Dialogs
{
    public partial class AddOrEditAppAndVersionUserControl : UserControl
    {
        /// <summary>
        /// Wpf user control
        /// </summary>
        public AddOrEditAppAndVersionUserControl()
        {
            InitializeComponent();
        }
    }
}
