using System;

namespace UiPath.Shared;

/// <summary>
/// How the robot is installed: as a system service, or as a user-mode service started in the
/// user's session.
/// </summary>
public static class RobotDeployment
{
    /// <summary>
    /// A system service runs without an interactive desktop; on Linux every process counts as
    /// interactive, so the robot runs there in user mode.
    /// </summary>
    public static bool IsServiceMode { get; } = !Environment.UserInteractive;
}
