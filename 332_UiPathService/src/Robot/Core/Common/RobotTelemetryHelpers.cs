using UiPath.Robot.Core.Identity;
using UiPath.Service.Core;

namespace UiPath.Robot.Core.Common;

public static class RobotTelemetryHelpers
{
    public static IRobot GetRobot(IUserSession session) => session?.Robot;

    /// <summary>
    /// Null without a robot, or for a robot that is not signed in with a cloud user.
    /// </summary>
    public static string GetCloudUserId(IRobot robot) => robot?.CloudUserId;
}
