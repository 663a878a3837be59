/*
 * Shows a draggable preferences window whose view model receives the hot-key service, theme
 * service and process names. Shortcut key presses typed into its text boxes are forwarded to that
 * view model.
 */
namespace UiPath.Agent
{
    using System.Collections.Generic;

    using System.Windows;
    using System.Windows.Input;

    using UiPath.Agent.Services;

    public partial class PreferencesDialog : Window
    {
        private readonly PreferencesDialogViewModel _viewModel;

        private PreferencesDialog(IGlobalHotKeysService globalHotKeysService, IVisualThemesService visualThemesService, IReadOnlyCollection<string> processesNames)
        {
            // The view model is built before InitializeComponent, so the data context and
            // _viewModel are already set when the markup's bindings and handlers attach.
            DataContext = _viewModel = new PreferencesDialogViewModel(
                new DisplayMessage(this),
                globalHotKeysService,
                visualThemesService,
                processesNames);
            InitializeComponent();
            MouseLeftButtonDown += (o, e) => this.DragMove();
        }

        public static void ShowPreferencesDialog(IGlobalHotKeysService globalHotKeysService, IVisualThemesService visualThemesService, IReadOnlyCollection<string> processesNames)
        {
            // Window creation is deferred to a factory passed with the key "PreferencesDialog",
            // and the new window is owned by the application's main window.
            SingleInstanceWindowManager.ShowSingle(
                "PreferencesDialog",
                () => new PreferencesDialog(globalHotKeysService, visualThemesService, processesNames)
                {
                    Owner = Application.Current.MainWindow
                });
        }

        private void StopShortcut_TextBox_PreviewKeyDown(object sender, KeyEventArgs e) { _viewModel.ProcessStopKeyDown(e); }

        private void PauseResumeShortcut_TextBox_PreviewKeyDown(object sender, KeyEventArgs e) { _viewModel.ProcessPauseResumeKeyDown(e); }

        private void StartProcessHotKey_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The sender's data context tells which process hot-key row was edited; a context that
            // is not a HotKeyViewModel throws InvalidCastException.
            _viewModel.ProcessStartKeyDown(e, (HotKeyViewModel)((FrameworkElement)sender).DataContext);
        }
    }
}
