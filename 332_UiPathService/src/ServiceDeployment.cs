/*
 * Reports whether the process runs as a system service, re-read on each access.
 */
using UiPath.Robot.Api.Shared;

namespace UiPath.Service
{
    public static class ServiceDeployment
    {
        public static bool IsPrivilegedService => EnvironmentUtils.RunningAsSystemService;
    }
}
