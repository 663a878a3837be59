/*
 * A page for connecting to Orchestrator. Once it loads, keyboard focus goes to the connections
 * auto-complete box so the user can type right away.
 */
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Studio.Shell.Onboarding.Views
{
    /// <summary>
    /// Interaction logic for ConnectToOrchestratorView.xaml
    /// </summary>
    public partial class ConnectToOrchestratorView : UserControl, IPageControl
    {
        public ConnectToOrchestratorView()
        {
            InitializeComponent();
        }

        private void ConnectToOrchestratorView_Loaded(object sender, RoutedEventArgs e)
        {
            ConnectionsAutoCompleteBoxCtrl.Focus();
        }
    }
}
