namespace UiPath.RobotJS.UserHost.Interfaces;

/// <summary>
/// The port that the user host listens on.
/// </summary>
public interface IPortNumberProvider
{
    int GetPortNumber();
}
