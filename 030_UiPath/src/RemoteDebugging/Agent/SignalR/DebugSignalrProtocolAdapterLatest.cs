/*
 * Shapes debug commands for the newest SignalR protocol, and serves as the base that the older
 * protocol adapters override. Start commands are deserialized and then have their assembly paths
 * rewritten. Track, exception and locals payloads are wrapped whole, together with the caller's
 * command id.
 */
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.NuGet;
using UiPath.Shared.Extensions;
using Newtonsoft.Json;

namespace UiPath.RemoteDebugging.Agent.SignalR;

public class DebugSignalrProtocolAdapterLatest : IDebugSignalrProtocolAdapter
{
    public virtual bool UseCommandSplitting => true;

    public virtual void Setup()
    {
    }

    /// <summary>
    /// Each call returns a new, empty recovery cache rather than a shared one.
    /// </summary>
    public virtual INotificationCommandsRecoveryService? GetNotificationCommandsRecoveryService()
    {
        return new NotificationCommandsRecoveryService();
    }

    public virtual ExecutorCommand<ExecutionStartOptionsSlim> GetStartCommand(string jsonCommand)
    {
        var command = JsonConvert.DeserializeObject<ExecutorCommand<ExecutionStartOptionsSlim>>(jsonCommand);

        // Rewrites assembly paths before the command is handed on; the other options are left as
        // deserialized.
        command.Argument1 = AdjustExecutionStartOptions(command.Argument1);

        return command;
    }

    /// <summary>
    /// The V1 adapter overrides this method and the next two to send the older, unwrapped payload
    /// shapes.
    /// </summary>
    public virtual ExecutorCommand GetTrackRecordCommand(int commandId, TrackReceivedArgs args) => new ExecutorCommand<TrackReceivedArgs>
    {
        Id = commandId,
        Argument1 = args
    };

    public virtual ExecutorCommand GetExceptionRecordCommand(int commandId, ExceptionReceivedArgs args) => new ExecutorCommand<ExceptionReceivedArgs>
    {
        Id = commandId,
        Argument1 = args
    };

    public virtual ExecutorCommand GetLocalsCommand(int commandId, LocalsArgs args) => new ExecutorCommand<LocalsArgs>
    {
        Id = commandId,
        Argument1 = args
    };

    /// <summary>
    /// Returns the input unchanged when the options, job model, install result or assembly list is
    /// null. InstallResult is a nullable struct read through .Value, so its values cannot be edited
    /// in place: a new result is built that keeps the packages, root folder and success flag and
    /// takes the normalized assembly list.
    /// </summary>
    protected static ExecutionStartOptionsSlim? AdjustExecutionStartOptions(ExecutionStartOptionsSlim? startOptions)
    {
        var installResult = startOptions?.JobModel?.InstallResult;

        var assemblies = installResult?.Assemblies;
        if (assemblies != null)
        {
            assemblies = assemblies
                .Select(a => NormalizeAssemblyPath(a, startOptions.JobModel.RootProjectDirectory))
                .ToList();

            startOptions.JobModel.InstallResult = new InstallPackagesResult(
                assemblies,
                installResult!.Value.Packages,
                installResult.Value.RootDestinationFolder,
                installResult.Value.Success
            );
        }

        return startOptions;
    }

    /// <summary>
    /// A path that lies under the project directory becomes relative to it, with backslashes turned
    /// into forward slashes. Any other path is returned as given.
    /// </summary>
    internal static string NormalizeAssemblyPath(string filePath, string projectPath)
    {
        if (!projectPath.IsPathBaseOf(filePath))
        {
            return filePath;
        }

        return filePath.GetPathRelativeTo(projectPath).Replace('\\', '/');
    }
}
