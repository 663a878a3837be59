/*
 * Hosts the Orchestrator connection settings window and builds a SettingsDialogViewModel for it
 * with new busy-state and connection-history helpers. Combo box selection and Enter key events are
 * routed to that view model. On closing, the window saves the connection history and tracing level
 * and then unsubscribes from robot status events. It is opened through ShowSingle, which refuses
 * users who cannot edit service settings.
 */
namespace UiPath.Agent
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using UiPath.Agent.Services;
    using UiPath.Agent.Views;
    using UiPath.Robot.Core;
    using UiPath.Service.Api;

    public partial class SettingsDialog
    {
        private readonly SettingsDialogViewModel _viewModel;

        protected SettingsDialog(
            ISettingsOperations proxy,
            IRobotProxy robotProxy,
            IRobotStatusInfo robotInfo)
        {
            DataContext = _viewModel = new SettingsDialogViewModel(
                proxy,
                robotProxy,
                robotInfo,
                new DisplayMessage(this),
                new BusyExecuteCommand(),
                new ConnectionHistory());

            InitializeComponent();

            MouseLeftButtonDown += (o, e) =>
                {
                    DragMove();
                };

            Loaded += (s, e) =>
                {
                    // A status refresh is requested only when this dialog is itself the
                    // application's main window.
                    if (Application.Current.MainWindow == this)
                    {
                        robotProxy.RefreshStatus(new RefreshStatusParameters());
                    }
                };
        }

        private void OrchestratorComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The editable combo box's inner TextBox gets the combo's context menu; First throws
            // if the template holds no TextBox.
            OrchestratorComboBox.GetChildrenOfType<TextBox>().First().ContextMenu = OrchestratorComboBox.ContextMenu;
        }

        public static void ShowSingle(ISettingsOperations proxy, IRobotProxy robotProxy, IRobotStatusInfo robotInfo)
        {
            // The permission check throws before any window is created.
            if (!WindowsIdentityUtils.CanEditServiceSettings)
            {
                throw new UnauthorizedAccessException(Properties.Resources.AdminNeededForOrchestratorSettings);
            }

            SingleInstanceWindowManager.ShowSingle(
                "SettingsDialog",
                () => new SettingsDialog(proxy, robotProxy, robotInfo)
                {
                    Owner = Application.Current.MainWindow as MainWindow
                });
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancellation is not checked, so these saves run on every close attempt;
            // unsubscribing last stops the view model from receiving status events once the window
            // is gone.
            _viewModel.SaveConnectionHistory();
            _viewModel.SaveTracingLevel();
            _viewModel.OnClose();
        }

        private void OrchestratorComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox comboBox && comboBox.SelectedItem is ConnectionEntry entry)
            {
                _viewModel.ChangeConnection(entry);
            }
        }

        private void OrchestratorComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter only ever connects; ConnectIfPossible does nothing when the robot is already
            // connected.
            if(e.Key == Key.Return)
                _viewModel.ConnectIfPossible();
        }

        private void MachineKey_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                _viewModel.ConnectIfPossible();
        }
    }
}
