/*
 * Adapter for the newest debugger protocol over SignalR, and the base that older version adapters
 * override. Commands go through the shared command executor, and this version waits for the
 * executor's reply. Incoming track, exception and locals messages are deserialized with
 * Newtonsoft.Json straight into their final argument types. Before the start command is sent, the
 * job's assembly list and global-variables assembly path are rewritten relative to the project
 * folder.
 */
using Newtonsoft.Json;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Executor.Debugger.Client.SignalR.Services;
using UiPath.Models;
using TrackReceivedArgs = UiPath.Executor.Debugger.Client.Models.TrackReceivedArgs;
using UiPath.Shared.Extensions;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Execution.Signalr.Services;

public class DebugSignalrProtocolAdapterLatest : IDebugSignalrProtocolAdapter
{
    /// <summary>
    /// Protected so that derived adapters can send through a different executor method; V2 uses
    /// ExecuteAsync instead of ExecuteWaitResultAsync.
    /// </summary>
    protected readonly ISignalrCommandExecutor _commandExecutor;

    public DebugSignalrProtocolAdapterLatest(ISignalrCommandExecutor commandExecutor)
    {
        _commandExecutor = commandExecutor;
    }

    public virtual bool UseCommandSplitting => true;

    public virtual void Setup()
    {
    }

    public virtual Task ExecuteStartCommandAsync(ExecutionStartOptionsSlim startOptions, CancellationToken cancellationToken = default)
    {
        // The options object is changed in place and the same instance is wrapped as the command's
        // first argument.
        startOptions = AdjustExecutionStartOptions(startOptions);
        var command = new ExecutorCommand<ExecutionStartOptionsSlim> { Argument1 = startOptions };
        return ExecuteCommandWithoutResultAsync(ExecutorCommandType.StartExecution, command, cancellationToken);
    }

    public virtual Task ExecuteStepOutCommandAsync()
    {
        return ExecuteCommandWithoutResultAsync(ExecutorCommandType.StepOut);
    }

    public virtual Task ExecuteCommandWithoutResultAsync(ExecutorCommandType commandType, ExecutorCommand command = null, CancellationToken cancellationToken = default)
    {
        // A missing command is replaced with an empty one before sending; the V2 override does not
        // do this.
        command ??= new ExecutorCommand();
        // Waits for the executor's reply, with Exception as the result type.
        return _commandExecutor.ExecuteWaitResultAsync<Exception>(commandType, command, cancellationToken);
    }

    public virtual ExecutorCommand<TrackReceivedArgs> GetTrackRecordCommand(string jsonCommand)
        => JsonConvert.DeserializeObject<ExecutorCommand<TrackReceivedArgs>>(jsonCommand);

    public virtual ExecutorCommand<ExceptionReceivedArgs> GetExceptionRecordCommand(string jsonCommand)
        => JsonConvert.DeserializeObject<ExecutorCommand<ExceptionReceivedArgs>>(jsonCommand);

    public virtual ExecutorCommand<LocalsArgs> GetLocalsCommand(string jsonCommand)
        => JsonConvert.DeserializeObject<ExecutorCommand<LocalsArgs>>(jsonCommand);

    private static ExecutionStartOptionsSlim AdjustExecutionStartOptions(ExecutionStartOptionsSlim startOptions)
    {
        // If startOptions or JobModel is null, assemblies is null and the rewrite block is
        // skipped. The block is also skipped when no compilation folder is set.
        var assemblies = startOptions?.JobModel?.InstallResult.Assemblies;
        if (assemblies != null && !string.IsNullOrEmpty(startOptions.CompilationFolderPath))
        {
            // Assemblies inside the compilation folder are dropped. The rest pass through
            // GetUrlPath, so those under the project root become relative paths with forward
            // slashes.
            assemblies = assemblies
                .Where(a => !startOptions.CompilationFolderPath.IsPathBaseOf(a))
                .Select(a => GetUrlPath(a, startOptions.JobModel.RootProjectDirectory))
                .ToList();

            // InstallResult is replaced by a new one built from the filtered list. It keeps the
            // root destination folder and the success flag, and passes null as the second
            // argument.
            startOptions.JobModel.InstallResult = new(
                assemblies,
                null,
                startOptions.JobModel.InstallResult.RootDestinationFolder,
                startOptions.JobModel.InstallResult.Success);
        }

        if (startOptions.JobModel.DebugOptions is not null)
        {
            // The global-variables assembly path is converted the same way as the assembly list.
            startOptions.JobModel.DebugOptions.GlobalVariablesAssembly = GetUrlPath(startOptions.JobModel.DebugOptions.GlobalVariablesAssembly, startOptions.JobModel.RootProjectDirectory);
        }

        return startOptions;
    }

    /// <summary>
    /// Returns filePath unchanged when it is not under projectPath. Otherwise it returns the
    /// relative path with backslashes turned into forward slashes. For example, project C:\P and
    /// file C:\P\lib\a.dll give "lib/a.dll", while D:\x.dll is returned unchanged.
    /// </summary>
    internal static string GetUrlPath(string filePath, string projectPath)
    {
        if (!projectPath.IsPathBaseOf(filePath))
        {
            return filePath;
        }

        return filePath.GetPathRelativeTo(projectPath).Replace('\\', '/');
    }
}
