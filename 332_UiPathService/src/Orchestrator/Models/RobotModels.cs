namespace UiPath.Service.Orchestrator.Models
{
    /// <summary>
    /// The robot as the server knows it.
    /// </summary>
    public class RobotDetails
    {
        public Guid RobotKey { get; set; }
    }

    /// <summary>
    /// A command the server sends to the robot with a heartbeat answer; it carries no field that the
    /// robot reads.
    /// </summary>
    public class RobotCommand
    {
    }

    /// <summary>
    /// What the robot posts to the server with each heartbeat; it carries no field that the robot
    /// sets.
    /// </summary>
    public class HeartbeatPayload
    {
    }

    /// <summary>
    /// One heartbeat waiting to be sent.
    /// </summary>
    public class HeartbeatData
    {
    }
}
