/*
 * Adapter for protocol 1.0.1. It inherits from V2 and so from V21, which means command splitting
 * is off. It converts the old start-command shape and sends payloads in their older, unwrapped
 * forms.
 */
using Newtonsoft.Json;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Models;
using ExceptionRecord = UiPath.Executor.Debugger.Client.Models.ExceptionRecord;

namespace UiPath.RemoteDebugging.Agent.SignalR;

public class DebugSignalrProtocolAdapterV1 : DebugSignalrProtocolAdapterV2
{
    public override INotificationCommandsRecoveryService? GetNotificationCommandsRecoveryService()
    {
        // Not supported for protocol 1.0.1
        return null;
    }

    public override ExecutorCommand<ExecutionStartOptionsSlim> GetStartCommand(string jsonCommand)
    {
        // The JSON is read as full ExecutionStartOptions rather than the slim form.
        var command = JsonConvert.DeserializeObject<ExecutorCommand<ExecutionStartOptions>>(jsonCommand);

        // Backwards compatibility layer as for 1.0.1 the ExecutionStartOptions contains the same structure but full nested JobModel instead of its "slim" version
        var slimExecutionStartOptions = command.Argument1?.ToSlim();

        // A new command is built from the deserialized one, carrying over only its Id and the
        // adjusted slim argument.
        return new ExecutorCommand<ExecutionStartOptionsSlim>
        {
            Argument1 = AdjustExecutionStartOptions(slimExecutionStartOptions),
            Id = command.Id
        };
    }

    /// <summary>
    /// Track data is wrapped in the V1 argument type, built from the current arguments.
    /// </summary>
    public override ExecutorCommand GetTrackRecordCommand(int commandId, TrackReceivedArgs args) => new ExecutorCommand<TrackReceivedArgsV1>
    {
        Id = commandId,
        Argument1 = new TrackReceivedArgsV1(args)
    };

    /// <summary>
    /// Only the exception record is sent, not the whole ExceptionReceivedArgs.
    /// </summary>
    public override ExecutorCommand GetExceptionRecordCommand(int commandId, ExceptionReceivedArgs args) => new ExecutorCommand<ExceptionRecord>
    {
        Id = commandId,
        Argument1 = args.Record
    };

    /// <summary>
    /// Only the locals dictionary is sent, not the whole LocalsArgs.
    /// </summary>
    public override ExecutorCommand GetLocalsCommand(int commandId, LocalsArgs args) => new ExecutorCommand<LocalsDictionary>
    {
        Id = commandId,
        Argument1 = args.Locals
    };
}
