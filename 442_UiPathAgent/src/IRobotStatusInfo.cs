using System.Drawing;

namespace UiPath.Agent
{
    /// <summary>
    /// Describes the robot state shown in the tray and main window.
    /// </summary>
    public interface IRobotStatusInfo
    {
        bool IsDisconnected { get; }

        bool IsServiceAvailable { get; }

        string StateName { get; }

        string StateDescription { get; }

        string StateImageRes { get; }

        /// <summary>
        /// Gets the icon shown in the system tray.
        /// </summary>
        Icon TrayIcon { get; }

        string TrayToolTip { get; }

        /// <summary>
        /// Changes the current state by name, which drives the other members.
        /// </summary>
        void SetState(string stateName);
    }
}
