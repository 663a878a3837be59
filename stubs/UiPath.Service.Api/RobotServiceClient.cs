// Stand-in for the robot service's client API (not served here): the log levels of its models, a
// job's result, the settings operations and the proxies of the agent, settings and user operations that a
// client process gets. The settings proxy calls the robot's settings over the IPC stand-in, on the pipe
// of the robot service (part 111) or of the user host (part 106); the other proxies' calls fail with the
// service's "not reachable" error.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.Win32;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;

namespace UiPath.Models
{
    public enum LogLevel
    {
        Trace,
        Verbose,
        Info,
        Warn,
        Error,
        FatalError,
        Success,
        Debug,
        Fatal,
        Off,
        Information = Info,
        Warning = Warn,
    }
}

namespace UiPath.Service.Api
{
    public partial class FaultedDetails
    {
        public string WorkflowFile { get; set; }

        /// <summary>The activity that faulted: its id and display name.</summary>
        public string ActivityId { get; set; }

        public string DisplayName { get; set; }
    }

    /// <summary>The result of a job that the robot ran.</summary>
    public class RunJobResult
    {
        public string Status { get; set; }
        /// <summary>The job's error (its type, message and stack); null unless it faulted.</summary>
        public Error Exception { get; set; }
        public FaultedDetails FaultedDetails { get; set; }
        public string SerializedOutput { get; set; }
        public Guid SuspendedId { get; set; }
    }

    /// <summary>Proxies of the robot service's operations for this process.</summary>
    public static class StudioAgentOperationsProxyFactory
    {
        public static IStudioAgentOperations Create() => RobotServiceProxy<IStudioAgentOperations>.Create();
    }

    public static class UserOperationsProxyFactory
    {
        /// <summary>The signed-in user's operations on the robot's user host.</summary>
        public static IUserOperations Create() => RobotServiceProxy<IUserOperations>.Create();
    }

    public static class SettingsProxyFactory
    {
        private const string RobotServicesPipeName = "RobotServices";

        private static string UserServicesPipeName => "RobotUserServices_" + Environment.UserName;

        /// <summary>
        /// The robot's settings operations where the running robot serves them: the robot service's pipe
        /// where the service is installed, else the user host's pipe (the user host then runs the robot
        /// services itself and serves their settings on its own pipe); a pipe that no one serves is not
        /// waited for.
        /// </summary>
        public static ISettingsOperations Create()
        {
            var pipeName = SettingsPipeName();
            return IpcHelpers.CreateProxy<ISettingsOperations>(new NamedPipeSettings(pipeName), b => b.OnConnecting(_ => PipeExists(pipeName)
                ? Task.CompletedTask
                : Task.FromException(new IOException($"The pipe {pipeName} does not exist."))));
        }

        /// <summary>
        /// The user host's check on Windows: the robot's Windows service is registered. Elsewhere the user
        /// host proxies the robot service (part 111) when that runs at its start, so the settings are on its
        /// pipe whenever it runs (its own, or the service's through it), else on the service's.
        /// </summary>
        private static string SettingsPipeName()
        {
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                return PipeExists(UserServicesPipeName) ? UserServicesPipeName : RobotServicesPipeName;
            using var service = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\UiRobotSvc");
            return service != null ? RobotServicesPipeName : UserServicesPipeName;
        }

        private static bool PipeExists(string pipeName) => Path.DirectorySeparatorChar == '\\'
            ? File.Exists(@"\\.\pipe\" + pipeName)
            : File.Exists(Path.Combine(Path.GetTempPath(), "CoreFxPipe_" + pipeName));
    }

    public static class StudioOperationsProxyFactory
    {
        /// <summary>
        /// The studio's operations on the robot service (the agent's too, over the same connection); the
        /// events are the service's callbacks.
        /// </summary>
        public static IStudioOperations Create(IStudioEvents events = null) => RobotServiceProxy<IStudioServiceOperations>.Create();
    }

    /// <summary>What the studio's proxy to the robot service answers.</summary>
    public interface IStudioServiceOperations : IStudioOperations, IStudioAgentOperations
    {
    }

    public class RobotServiceProxy<T> : DispatchProxy
    {
        public static T Create() => DispatchProxy.Create<T, RobotServiceProxy<T>>();

        protected override object Invoke(MethodInfo targetMethod, object[] args) =>
            throw new InvalidOperationException($"The robot service is not reachable ({typeof(T).Name}.{targetMethod.Name}).");
    }
}
