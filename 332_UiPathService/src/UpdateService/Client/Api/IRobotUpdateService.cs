namespace UiPath.UpdateService.Client.Api
{
    /// <summary>
    /// The robot's update service: the id of this installation, sent when the robot authenticates.
    /// </summary>
    public interface IRobotUpdateService
    {
        string InstallationId { get; }
    }
}
