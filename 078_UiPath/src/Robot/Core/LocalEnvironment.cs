namespace UiPath.Robot.Core;

/// <summary>
/// The process environment, and the flags read from it.
/// </summary>
public static class LocalEnvironment
{
    public static IEnvironment Instance { get; } = new EnvironmentImpl();

    /// <summary>
    /// Set (with any value) while integration tests drive the robot.
    /// </summary>
    public static bool UiPathRobotRunningTests(this IEnvironment environment) =>
        environment.GetEnvironmentVariable(FeatureFlags.Constants.UiPathRobotRunningTests) != null;
}
