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
    /// A command the server sends to the robot with a heartbeat answer; its fields come with the
    /// heartbeat exchange, which is not in the sources.
    /// </summary>
    public class RobotCommand
    {
    }

    /// <summary>
    /// What the robot posts to the server with each heartbeat; its fields come with the heartbeat
    /// exchange, which is not in the sources.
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
