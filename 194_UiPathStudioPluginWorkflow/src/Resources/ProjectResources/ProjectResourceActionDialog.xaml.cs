/*
 * A WPF window whose button click confirms the dialog: DialogResult becomes true before Close, so
 * a ShowDialog caller receives true.
 */
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.Resources.ProjectResources
{
    /// <summary>
    /// Interaction logic for ProjectResourceActionDialog.xaml
    /// </summary>
    public partial class ProjectResourceActionDialog : Window
    {
        public ProjectResourceActionDialog()
        {
            InitializeComponent();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
