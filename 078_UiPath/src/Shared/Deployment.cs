using System;

namespace UiPath.Shared
{
    /// <summary>
    /// Where the robot's programs are installed: the folder of the running program, beside which
    /// its helper programs ship.
    /// </summary>
    public static class Deployment
    {
        public static string InstallationDirectory => AppContext.BaseDirectory;
    }
}
