using NLog.Config;
using NLog.Targets;

namespace UiPath.Robot.Core;

public static class NLogConfigurationExtensions
{
    /// <summary>
    /// The system service's named mutexes can't be opened by the processes of the signed-in users,
    /// so in service mode the file targets open the file for each write instead of keeping it open
    /// under such a mutex.
    /// </summary>
    public static void FixNLogOnServiceMode(this LoggingConfiguration config)
    {
        if (!RobotDeployment.IsServiceMode)
            return;

        foreach (var fileTarget in config.AllTargets.OfType<FileTarget>())
        {
            fileTarget.KeepFileOpen = false;
            fileTarget.ForceMutexConcurrentWrites = false;
        }
    }
}
