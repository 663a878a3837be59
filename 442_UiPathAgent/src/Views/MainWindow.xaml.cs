/*
 * Runs the agent's main window, which closing through IMainWindow only minimizes or hides. A real
 * Close happens only after the exit question is confirmed or when the agent stop event is
 * signalled. The constructor builds the view model and sets it as DataContext, wires window events
 * and registers actions on two named system events. Placement is applied when the native source is
 * initialized and saved on closing. Activation, state and visibility changes all go through
 * RefreshIfNeeded, which raises RefreshAdvised only when the window is visible, active and in
 * normal state.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using UiPath.Agent.Utilities;
using UiPath.Agent.ViewModels;
using UiPath.Models;
using UiPath.Service.Api;
using UiPath.Shared;
using UxResources = UiPath.Agent.Properties.Resources;

namespace UiPath.Agent.Views
{
    public partial class MainWindow : IMainWindow
    {
        /// <summary>
        /// The default window sits this many pixels left of the work area's right edge, as
        /// GetDefaultPlacement shows.
        /// </summary>
        private const int BottomRightCornerHorizontalOffset = 200;
        private const int BottomRightCornerVerticalOffset = 0;

        private readonly IDisplayMessage _displayMessage;
        private readonly MainWindowViewModel _viewModel;
        private readonly WINDOWPLACEMENT _defaultPlacement;

        private System.Windows.Controls.ContextMenu _mainContextMenu;

        /// <summary>
        /// Static, so it is shared by all instances; when it is signalled, the registered action
        /// reopens the window.
        /// </summary>
        internal static readonly EventWaitHandle AgentActivationEvent = SystemMutexes.GetUserEvent("AgentAppActivate");

        public MainWindow()
        {
            _displayMessage = new DisplayMessage(this);
            // Built before InitializeComponent and assigned as DataContext first, so XAML bindings
            // resolve against it from the start.
            _viewModel = new MainWindowViewModel(AgentAppBootstrapper.RobotProxy
                                               , AgentAppBootstrapper.SettingsProxy
                                               , AgentAppBootstrapper.RobotInfo
                                               , _displayMessage
                                               , (System.Windows.Application.Current as App).VisualThemesManager
                                               , this)
            {
                KeepInTaskbar = AgentSettings.KeepInTaskbar
            };
            DataContext = _viewModel;

            InitializeComponent();

            Activated += MainWindow_Activated;
            // The native window handle exists by the time Loaded fires, so the view model is
            // initialized here rather than in the constructor.
            Loaded += (s, e) => _viewModel.Initialize(new System.Windows.Interop.WindowInteropHelper(this).Handle);
            Deactivated += MainWindow_Deactivated;
            StateChanged += MainWindow_StateChanged;
            IsVisibleChanged += (o, e) => RefreshIfNeeded();
            SourceInitialized += MainWindow_SourceInitialized;
            Closing += MainWindow_Closing;
            MouseLeftButtonDown += (o, e) => DragMove();

            var findCommand = new RoutedCommand();
            findCommand.InputGestures.Add(new KeyGesture(Key.F, ModifierKeys.Control));
            CommandBindings.Add(new CommandBinding(findCommand, (o, e) => { FocusSearchControl(); }));

            // Computed after InitializeComponent, because it reads MinWidth and MinHeight set
            // there, and later passed to SetPlacement alongside the saved placement.
            _defaultPlacement = GetDefaultPlacement();

            _mainContextMenu = Resources["MainContextMenu"] as System.Windows.Controls.ContextMenu;
            (FindName("SettingsButton") as System.Windows.Controls.Button).ContextMenu = _mainContextMenu;

            // Dispatcher.Invoke runs each action on the window's thread, whatever thread signals
            // the event; the stop event performs a real Close, which also saves the placement.
            SystemMutexes.RegisterAction(RobotProcesses.GetAgentStopEvent(), () => Dispatcher.Invoke(Close));
            SystemMutexes.RegisterAction(AgentActivationEvent, () => Dispatcher.Invoke(((IMainWindow)this).Open));
        }

        public event Action RefreshAdvised;

        void IMainWindow.Open()
        {

            Activate();
            Show();
            FocusSearchControl();
        }

        /// <summary>
        /// Never closes the window: with a taskbar button it minimizes, otherwise it hides.
        /// </summary>
        void IMainWindow.Close()
        {
            if (ShowInTaskbar)
            {
                WindowState = WindowState.Minimized;
            }
            else
            {
                Visibility = Visibility.Hidden;
            }
        }


        void IMainWindow.Exit()
        {
            // Only a confirmed question ends in a real Close.
            if (_displayMessage.ShowQuestion(UxResources.CloseRobot, "ExitConfirmationMessageBox"))
            {
                Close();
            }
        }

        public void ShowContextMenu()
        {
            _mainContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.AbsolutePoint;
            _mainContextMenu.HorizontalOffset = System.Windows.Forms.Cursor.Position.X;
            _mainContextMenu.VerticalOffset = System.Windows.Forms.Cursor.Position.Y;
            _mainContextMenu.IsOpen = true;
            // Brings the menu's popup to the foreground; its presentation source is looked up only
            // after IsOpen is set.
            Win32Wrapper.SetForegroundWindow(((System.Windows.Interop.HwndSource)PresentationSource.FromVisual(_mainContextMenu)).Handle);
        }

        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            // Kept hidden while the saved placement is applied; in taskbar mode it then starts
            // minimized but visible, so it appears as a taskbar button.
            Visibility = Visibility.Hidden;
            this.SetPlacement(AgentSettings.MainWindowPlacement, _defaultPlacement);
            if (ShowInTaskbar)
            {
                WindowState = WindowState.Minimized;
                Visibility = Visibility.Visible;
            }
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            AgentSettings.SaveWindowPlacement(this.GetPlacement());
        }

        private void MainWindow_Activated(object sender, EventArgs e)
        {
            // Activation restores a minimized window so its content shows, then asks for a
            // refresh.
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
            RefreshIfNeeded();
        }

        private void MainWindow_Deactivated(object sender, EventArgs e)
        {
            // Without a taskbar button, the window hides as soon as it loses focus.
            if (!ShowInTaskbar)
            {
                this.Visibility = Visibility.Hidden;
            }
        }

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            // Maximizing is reverted to Normal.
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
            RefreshIfNeeded();
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as System.Windows.Controls.Button;
            // This menu is shared with ShowContextMenu, which sets absolute placement and cursor
            // offsets, so all of them are reset here to anchor it below the button; Handled stops
            // further routing of the click.
            button.ContextMenu.PlacementTarget = sender as System.Windows.UIElement;
            button.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            button.ContextMenu.HorizontalOffset = 0;
            button.ContextMenu.VerticalOffset = 0;
            button.ContextMenu.IsOpen = true;
            e.Handled = true;
        }

        private void ListBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var list = sender as System.Windows.Controls.ListBox;
            if (list == null)
            {
                return;
            }

            // Selects the first item when focus enters a list with nothing selected, so arrow keys
            // have a starting point.
            if (list.SelectedItem == null && list.Items != null && list.Items.Count > 0)
            {
                list.SelectedItem = list.Items[0];
            }
        }

        private void Settings_Click(object sender, RoutedEventArgs e) => _viewModel.SettingsCommand.Execute(e);

        private void Preferences_Click(object sender, RoutedEventArgs e) => _viewModel.UserPreferencesCommand.Execute(e);

        private void OpenLogs_Click(object sender, RoutedEventArgs e) => _viewModel.OpenLogsCommand.Execute(e);

        private void Help_Click(object sender, RoutedEventArgs e) => _viewModel.HelpCommand.Execute(e);

        private void Quit_Click(object sender, RoutedEventArgs e) => _viewModel.ExitCommand.Execute(e);

        private void RefreshIfNeeded()
        {
            // Called on activation, state and visibility changes, so one user action can reach it
            // several times; it raises the event only when all three conditions hold.
            if (IsVisible && IsActive && WindowState == WindowState.Normal)
            {
                RefreshAdvised?.Invoke();
            }
        }

        private void FocusSearchControl()
        {
            TxtSearch.Focus();
        }

        private WINDOWPLACEMENT GetDefaultPlacement()
        {
            // Example: work area bottom 1040 and right 1920, with MinHeight 400 and MinWidth 300,
            // gives left 1420, top 640, right 1720, bottom 1040. That is the window's minimum size
            // placed against the bottom edge, shifted left from the right edge by the horizontal
            // offset.
            var bottom = (int)System.Windows.SystemParameters.WorkArea.Bottom;
            var top = bottom - (int)MinHeight;

            var right = (int)System.Windows.SystemParameters.WorkArea.Right - BottomRightCornerHorizontalOffset;
            var left = right - (int)MinWidth;

            return new WINDOWPLACEMENT
            {
                normalPosition = new RECT(left, top, right, bottom)
            };
        }
    }
}
