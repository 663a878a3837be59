using System.Security.Principal;

namespace UiPath.Robot.Api.Shared
{
    public static class EnvironmentUtils
    {
        /// <summary>
        /// The process runs as the local system account, as the robot's Windows service does;
        /// never on other systems.
        /// </summary>
        public static bool RunningAsSystemService =>
            OperatingSystem.IsWindows() && WindowsIdentity.GetCurrent().IsSystem;
    }
}
