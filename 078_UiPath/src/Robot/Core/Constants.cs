namespace UiPath.Robot.Core;

public static class Constants
{
    /// <summary>
    /// Where tests leave files for the robot (mock request rules) and the robot leaves files for
    /// tests (telemetry): the machine's application data for the system service, else the user's.
    /// </summary>
    public static string TestFilesRootDirectory { get; } = Path.Combine(
        Environment.GetFolderPath(RobotDeployment.IsServiceMode ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.LocalApplicationData),
        "UiPathTest");
}
