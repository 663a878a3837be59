/*
 * Observable robot status for the UI and the tray. It subscribes to the proxy's RobotStatusChanged
 * and maps each RobotStatus to a display name, a description, an image resource key and a tray
 * icon. After every update it raises PropertyChanged for all of these and for the tooltip. It
 * starts in the Disconnected state until the first event arrives.
 */
using System.Drawing;
using UiPath.Agent.Graphics;
using UiPath.Agent.Properties;
using UiPath.Service.Api;

namespace UiPath.Agent
{
    public class RobotStatusInfo : ObservableObject, IRobotStatusInfo
    {
        /// <summary>
        /// False only for NotAvailable.
        /// </summary>
        public bool IsServiceAvailable { get; private set; }
        /// <summary>
        /// True only for Disconnected.
        /// </summary>
        public bool IsDisconnected { get; private set; }
        public string StateName { get; private set; }
        public string StateDescription { get; private set; }
        public string StateImageRes { get; private set; }
        public Icon TrayIcon { get; private set; }

        /// <summary>
        /// Computed on each read. For example, with version 2019.10.4 and StateName "Connected", it
        /// reads the app title, " - 2019.10.4", a line break, then "Connected".
        /// </summary>
        public string TrayToolTip => $"{Resources.AgentAppTitle} - {AgentSettings.Version}\n{StateName}";

        /// <summary>
        /// Resource keys exposed through StateImageRes.
        /// </summary>
        private const string EmptyIcon = "Status_Empty_Icon";
        private const string ErrorIcon = "Status_Error_Icon";
        private const string UnlicensedIcon = "Status_ConnectedUnlicensed_Icon";
        private const string ConnectedIcon = "Status_Connected_Icon";

        public RobotStatusInfo(IRobotProxy proxy)
        {
            proxy.RobotStatusChanged += args => UpdateProperties(args.Status, args.LogInError);
            // Sets the initial display before any status event arrives; this raises
            // PropertyChanged with no listeners yet.
            UpdateProperties(RobotStatus.Disconnected);
        }

        /// <summary>
        /// Changes only the display name. No PropertyChanged is raised for TrayToolTip here.
        /// </summary>
        public void SetState(string stateName)
        {
            StateName = stateName;
            OnPropertyChanged(nameof(StateName));
        }

        /// <summary>
        /// A status outside the six cases keeps the previous values but still raises all five
        /// notifications.
        /// </summary>
        private void UpdateProperties(RobotStatus status, string logInError = null)
        {
            IsServiceAvailable = status != RobotStatus.NotAvailable;
            IsDisconnected = status == RobotStatus.Disconnected;
            switch (status)
            {
                case RobotStatus.NotAvailable:
                    StateName = Resources.ServiceStateViewModel_StateName_Error;
                    StateDescription = Resources.ServiceStateViewModel_StateDescription_Error;
                    StateImageRes = ErrorIcon;
                    TrayIcon = TrayIcons.UiPath_Error;
                    break;
                case RobotStatus.Disconnected:
                    StateName = Resources.ServiceStateViewModel_StateName_Disconnected;
                    StateDescription =
                        Resources.ServiceStateViewModel_StateDescription_Disconnected;
                    StateImageRes = EmptyIcon;
                    TrayIcon = TrayIcons.UiPath_Default;
                    break;
                case RobotStatus.Connecting:
                    StateName = Resources.ServiceStateViewModel_StateName_Connecting;
                    StateDescription =
                        Resources.ServiceStateViewModel_StateDescription_Connecting;
                    StateImageRes = EmptyIcon;
                    TrayIcon = TrayIcons.UiPath_Default;
                    break;
                case RobotStatus.Licensed:
                    StateName = Resources.ServiceStateViewModel_StateName_Licensed;
                    StateDescription = Resources.ServiceStateViewModel_StateDescription_Licensed;
                    StateImageRes = ConnectedIcon;
                    TrayIcon = TrayIcons.UiPath_Connected;
                    break;
                case RobotStatus.ConnectionFailed:
                    StateName = Resources.ServiceStateViewModel_StateName_ConnectionFailed;
                    StateDescription =
                        Resources.ServiceStateViewModel_StateDescription_ConnectionFailed;
                    StateImageRes = ErrorIcon;
                    TrayIcon = TrayIcons.UiPath_Error;
                    break;
                case RobotStatus.Unlicensed:
                    StateName = Resources.ServiceStateViewModel_StateName_Unlicensed;
                    // For Unlicensed, the description is the login error sent with the status, and
                    // it may be null.
                    StateDescription = logInError;
                    StateImageRes = UnlicensedIcon;
                    TrayIcon = TrayIcons.UiPath_Default;
                    break;
            }
            // App.xaml.cs reacts to TrayToolTip and TrayIcon, so both must be raised for the tray
            // to follow.
            OnPropertyChanged(nameof(StateName));
            OnPropertyChanged(nameof(StateDescription));
            OnPropertyChanged(nameof(TrayToolTip));
            OnPropertyChanged(nameof(StateImageRes));
            OnPropertyChanged(nameof(TrayIcon));
        }
    }
}
