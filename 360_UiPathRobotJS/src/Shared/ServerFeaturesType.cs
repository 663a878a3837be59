namespace UiPath.RobotJS.Shared;

/// <summary>
/// The features that a server advertises with its port; no file names one yet.
/// </summary>
public enum ServerFeaturesType
{
}
