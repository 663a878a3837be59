/*
 * Adapter for the oldest protocol, 1.0.1. It inherits V2's way of sending commands and converts
 * the old message shapes into the current ones. A RobotExecutionStateContext is created in Setup
 * and fed every received track and exception record. Locals handling reads the previous activity
 * from this context, because the old locals message carries only the dictionary. Step-out builds a
 * pause rule from the context's current record, its workflow document and its parent activity,
 * instead of sending an empty command.
 */
using Newtonsoft.Json;
using UiPath.Executor.Debugger.Api.Models;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Executor.Debugger.Client.SignalR.Services;
using UiPath.Models;
using TrackReceivedArgs = UiPath.Executor.Debugger.Client.Models.TrackReceivedArgs;
using ExceptionRecord = UiPath.Executor.Debugger.Client.Models.ExceptionRecord;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Execution.Services;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Execution.Signalr.Services;

public sealed class DebugSignalrProtocolAdapterV1 : DebugSignalrProtocolAdapterV2
{
    /// <summary>
    /// Null until Setup runs, and the record handlers use it without a null check, so Setup must
    /// come before any incoming message.
    /// </summary>
    private RobotExecutionStateContext _context;
    private readonly IDesignerFindService _designerFindService;
    private readonly IDocumentService _documentService;

    public DebugSignalrProtocolAdapterV1(ISignalrCommandExecutor commandExecutor, IDesignerFindService designerFindService, IDocumentService documentService)
        : base(commandExecutor)
    {
        _designerFindService = designerFindService;
        _documentService = documentService;
    }

    public override void Setup()
    {
        _context = new RobotExecutionStateContext();
    }

    public override Task ExecuteStartCommandAsync(ExecutionStartOptionsSlim startOptions, CancellationToken cancellationToken = default)
    {
        // Sends the full ExecutionStartOptions converted from the slim form, so the base class's
        // path adjustment is not applied for this version.
        var command = new ExecutorCommand<ExecutionStartOptions> { Argument1 = ExecutionStartOptions.FromSlim(startOptions) };
        return ExecuteCommandWithoutResultAsync(ExecutorCommandType.StartExecution, command, cancellationToken);
    }

    public override async Task ExecuteStepOutCommandAsync()
    {
        // The pause rule is computed from the current record before the command is sent.
        var stepOutCommand = await GetStepOutCommandAsync();
        await ExecuteCommandWithoutResultAsync(ExecutorCommandType.StepOut, stepOutCommand, default);
    }

    public override ExecutorCommand<TrackReceivedArgs> GetTrackRecordCommand(string jsonCommand)
    {
        // The message is read in its V1 shape and then converted. A null Argument1 gives null
        // args, so the context is given a null record.
        var cmd = JsonConvert.DeserializeObject<ExecutorCommand<TrackReceivedArgsV1>>(jsonCommand);
        var args = cmd.Argument1?.ToTrackReceivedArgs();
        // Updates the context's current position; step-out reads CurrentRecord and locals handling
        // reads PreviousActivity.
        _context.SetNewRecord(args?.Record);

        return new ExecutorCommand<TrackReceivedArgs>
        {
            Argument1 = args,
            Id = cmd.Id
        };
    }

    public override ExecutorCommand<ExceptionReceivedArgs> GetExceptionRecordCommand(string jsonCommand)
    {
        // The old protocol sends the bare ExceptionRecord as the argument, so it is wrapped in
        // ExceptionReceivedArgs here.
        var cmd = JsonConvert.DeserializeObject<ExecutorCommand<ExceptionRecord>>(jsonCommand);
        var args = new ExceptionReceivedArgs
        {
            Record = cmd.Argument1
        };
        // An exception record also moves the context's current position, just as a track record
        // does.
        _context.SetNewRecord(args.Record);

        return new ExecutorCommand<ExceptionReceivedArgs>
        {
            Argument1 = args,
            Id = cmd.Id
        };
    }

    public override ExecutorCommand<LocalsArgs> GetLocalsCommand(string jsonCommand)
    {
        var cmd = JsonConvert.DeserializeObject<ExecutorCommand<LocalsDictionary>>(jsonCommand);
        // The message id is copied, and the previous activity is taken from the context rather
        // than from the message.
        return new ExecutorCommand<LocalsArgs>
        {
            Argument1 = new LocalsArgs
            {
                Locals = cmd.Argument1,
                PreviousActivity = (_context.PreviousActivity as IActivityIdentifier)?.ToActivityIdentifer()
            },
            Id = cmd.Id
        };
    }

    private async Task<ExecutorCommand> GetStepOutCommandAsync()
    {
        // The document is looked up before CurrentRecord is checked for null. If either is
        // missing, the result is a pause-rule command with no argument.
        var document = _documentService.GetWorkflowDocumentByTrackRecord(_context.CurrentRecord);
        if (document is null || _context.CurrentRecord is null)
        {
            return new ExecutorCommand<PauseRule>();
        }

        // Asks the designer for the parent of the current activity, identified by its composite
        // id, within the document's workflow.
        var activity = await _designerFindService.GetParentActivityId(document.WorkflowId, (_context.CurrentRecord as IActivityIdentifier).GetCompositeId());

        // The pause rule points at the document's file and at the parent activity. Its ids are
        // null when no parent is found.
        return new ExecutorCommand<PauseRule>
        {
            Argument1 = new()
            {
                WorkflowFilePath = (document as IPersistableItem)?.FilePath,
                ActivityId = activity?.Id,
                ActivityIdRef = activity?.IdRef
            }
        };
    }
}
