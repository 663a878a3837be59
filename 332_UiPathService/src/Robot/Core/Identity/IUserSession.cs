using UiPath.Service.Core;

namespace UiPath.Robot.Core.Identity;

/// <summary>
/// A user's session on this machine and the robot it runs as.
/// </summary>
public interface IUserSession
{
    IRobot Robot { get; }
}
