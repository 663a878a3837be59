namespace UiPath.RobotJS.Shared.Interfaces;

/// <summary>
/// The host's settings that a consent check is given; the check reads none of them yet.
/// </summary>
public interface IRobotJsSettings
{
}
