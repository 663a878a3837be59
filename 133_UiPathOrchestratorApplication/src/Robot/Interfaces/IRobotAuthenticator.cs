using System.Threading.Tasks;

namespace UiPath.Orchestrator.Application.Robot.Interfaces
{
    /// <summary>
    /// Checks the key that a robot presents.
    /// </summary>
    public interface IRobotAuthenticator
    {
        Task<RobotAuthorizationResult> AuthorizeAsync(string licenseKey);
    }
}
