using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Model.Sessions;

namespace UiPath.Orchestrator.Application.Robot.Interfaces
{
    /// <summary>
    /// Checks the key that a robot presents.
    /// </summary>
    public interface IRobotAuthenticator
    {
        Task<RobotAuthorizationResult> AuthorizeAsync(string licenseKey);

        /// <summary>
        /// The tenant that the robot with that key signs in to, or null for an unknown key.
        /// </summary>
        Task<RobotLoginContext> GetLoginContextAsync(string licenseKey);
    }
}
