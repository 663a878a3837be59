/*
 * The WPF application class. On startup it creates the tray icon, with a left click that opens the
 * main window and a right click that shows its context menu. It keeps the tray tooltip and icon in
 * step with AgentAppBootstrapper.RobotInfo through PropertyChanged. It reapplies the visual theme
 * when Windows high contrast changes. On exit it detaches both handlers and disposes the tray
 * icon.
 */
using System.ComponentModel;
using System.Windows;
using UiPath.Agent.Utilities;
using UiPath.Agent.Views;

namespace UiPath.Agent
{
    public partial class App : Application
    {
        private AgentTrayIcon _trayIcon;

        internal IVisualThemesService VisualThemesManager { get; } = new VisualThemesService();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // RobotInfo is dereferenced here, so AgentAppBootstrapper must have set it before this
            // runs. The lambdas cast MainWindow each time they are called, so it must be a
            // MainWindow implementing IMainWindow when the tray is clicked.
            _trayIcon = new AgentTrayIcon(
                () => ((IMainWindow)MainWindow).Open(),
                () => ((MainWindow)MainWindow).ShowContextMenu(),
                AgentAppBootstrapper.RobotInfo.TrayToolTip,
                AgentAppBootstrapper.RobotInfo.TrayIcon
            );

            AgentAppBootstrapper.RobotInfo.PropertyChanged += RobotStatusInfo_PropertyChanged;
            SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;

            VisualThemesManager.ApplyTheme();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);

            AgentAppBootstrapper.RobotInfo.PropertyChanged -= RobotStatusInfo_PropertyChanged;
            // SystemParameters.StaticPropertyChanged is a static event, so the handler stays
            // referenced from it until it is removed here.
            SystemParameters.StaticPropertyChanged -= SystemParameters_StaticPropertyChanged;

            _trayIcon.Dispose();
        }

        private void RobotStatusInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property names, such as StateName, are ignored. The tray only follows the
            // tooltip and the icon.
            if (e.PropertyName == nameof(AgentAppBootstrapper.RobotInfo.TrayToolTip))
            {
                _trayIcon.Tooltip = AgentAppBootstrapper.RobotInfo.TrayToolTip;
            }
            else if (e.PropertyName == nameof(AgentAppBootstrapper.RobotInfo.TrayIcon))
            {
                _trayIcon.Icon = AgentAppBootstrapper.RobotInfo.TrayIcon;
            }
        }

        private void SystemParameters_StaticPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
           if (e.PropertyName == nameof(SystemParameters.HighContrast))
            {
                VisualThemesManager.ApplyTheme();
            }
        }
    }
}
