namespace UiPath.Orchestrator.Application.Robot.Interfaces
{
    /// <summary>
    /// Outcome of <see cref="IRobotAuthenticator.AuthorizeAsync"/>.
    /// </summary>
    public class RobotAuthorizationResult
    {
        public bool Success { get; set; }
    }
}
