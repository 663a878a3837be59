extern alias CoreIpc;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CoreIpc::UiPath.CoreIpc.NamedPipe;

namespace UiPath.Service.Api
{
    /// <summary>
    /// The pipes between the robot's processes.
    /// </summary>
    public static class Communication
    {
        public const string RobotChildSessionServicesPipeName = "RobotChildSessionServices";

        /// <summary>
        /// The program that serves the robot's services for the signed-in user (part 106).
        /// </summary>
        public const string UserHostProcessName = "UiPath.Service.UserHost";

        /// <summary>
        /// The pipe that the child session service serves and the child session client calls.
        /// </summary>
        public static NamedPipeSettings RobotChildSessionServicesPipe() => new NamedPipeSettings(RobotChildSessionServicesPipeName);

        /// <summary>
        /// The user's own pipe to the robot's services (agent, settings, designer operations).
        /// </summary>
        public static string UserServicesPipeName => "RobotUserServices_" + Environment.UserName;

        public static NamedPipeSettings UserServicesPipe() => new NamedPipeSettings(UserServicesPipeName);

        /// <summary>
        /// Run before a client connects to the user's pipe from outside the service: starts the
        /// user host from the program's folder when none of it runs; the connection then waits
        /// for its pipe.
        /// </summary>
        public static Task EnsureUserHost(CancellationToken cancellationToken)
        {
            var running = Process.GetProcessesByName(UserHostProcessName);
            foreach (var process in running)
                process.Dispose();
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UserHostProcessName + ".exe");
            if (running.Length == 0 && File.Exists(path))
            {
                Process.Start(path)?.Dispose();
            }
            return Task.CompletedTask;
        }

        /// <summary>The file, in the user's local application data, that names the user host of the installation registered for the user.</summary>
        public static string UserHostPathFile => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UiPath", "UserHostPath.txt");

        /// <summary>Registers the user host beside the running program (the installer's hook runs from the installed program).</summary>
        public static void RegisterUserHostPath()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(UserHostPathFile));
            File.WriteAllText(UserHostPathFile, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UserHostProcessName + ".exe"));
        }

        public static void UnregisterUserHostPath()
        {
            if (File.Exists(UserHostPathFile))
            {
                File.Delete(UserHostPathFile);
            }
        }
    }
}
