using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.CoreIpc.NamedPipe;

namespace UiPath.Service.Api
{
    /// <summary>
    /// The pipes that the robot service serves its clients on.
    /// </summary>
    public static class Communication
    {
        public static NamedPipeSettings RobotPipeSettings(string endpointName) => new NamedPipeSettings(endpointName);

        /// <summary>The robot service's pipe, which the user's host calls.</summary>
        public const string RobotServicesPipeName = "RobotServices";

        public static NamedPipeSettings RobotServicesPipe() => new NamedPipeSettings(RobotServicesPipeName);

        /// <summary>The user's own pipe to the robot's services (the same name as part 312's).</summary>
        public static string UserServicesPipeName => "RobotUserServices_" + Environment.UserName;

        public static NamedPipeSettings UserServicesPipe() => new NamedPipeSettings(UserServicesPipeName);

        /// <summary>
        /// Run before connecting to the robot service: a robot service that doesn't run is not
        /// waited for.
        /// </summary>
        public static Task RobotServicesPipeMustExist(CancellationToken ct) =>
            RobotServicesPipeExists ? Task.CompletedTask
            : Task.FromException(new IOException($"The pipe {RobotServicesPipeName} does not exist."));

        /// <summary>True while a process serves the robot services' pipe.</summary>
        public static bool RobotServicesPipeExists => PipeExists(RobotServicesPipeName);

        private static bool PipeExists(string name) => OperatingSystem.IsWindows()
            ? File.Exists(@"\\.\pipe\" + name)
            : File.Exists(Path.Combine(Path.GetTempPath(), "CoreFxPipe_" + name));

        public static class Settings
        {
            /// <summary>How long a process's install may take.</summary>
            public static TimeSpan InstallPackageTimeout { get; } = TimeSpan.FromMinutes(10);
        }
    }
}
