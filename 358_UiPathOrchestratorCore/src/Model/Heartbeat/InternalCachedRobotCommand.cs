namespace UiPath.Orchestrator.Core.Model.Heartbeat
{
    /// <summary>
    /// A command waiting in the heartbeat cache for a robot.
    /// </summary>
    public class InternalCachedRobotCommand
    {
    }
}
