/*
 * Code-behind for a WPF user control; the constructor only loads the XAML-defined content through
 * InitializeComponent, with no other logic.
 */
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.ObjectBrowser.ViewModels;

namespace UiPath.Studio.ObjectBrowser.Views.Dialogs
{
    public partial class AddOrEditElementUserControl : UserControl
    {
        /// <summary>
        /// Wpf user control
        /// </summary>
        public AddOrEditElementUserControl()
        {
            InitializeComponent();
        }
    }
}
