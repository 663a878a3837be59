using System.Drawing;

namespace UiPath.Agent.Graphics
{
    /// <summary>
    /// The tray icons of the robot's states. The program's own icon files are not in the sources:
    /// the system's icons stand in for them (application: default, information: connected, error).
    /// </summary>
    internal static class TrayIcons
    {
        public static Icon UiPath_Default => SystemIcons.Application;

        public static Icon UiPath_Connected => SystemIcons.Information;

        public static Icon UiPath_Error => SystemIcons.Error;
    }
}
