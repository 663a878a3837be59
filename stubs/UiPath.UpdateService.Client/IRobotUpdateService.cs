// Stand-in for the update service client's robot API: only the installation id that the robot sends
// when it authenticates. No update service is reached; the id is made once per service instance.
using System;

namespace UiPath.UpdateService.Client.Api
{
    public interface IRobotUpdateService
    {
        string InstallationId { get; }
    }

    public sealed class RobotUpdateService : IRobotUpdateService
    {
        public string InstallationId { get; } = Guid.NewGuid().ToString();
    }
}
