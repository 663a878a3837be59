using Newtonsoft.Json;
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Executor.Debugger.Client.SignalR.Services;

namespace UiPath.Studio.Plugin.Workflow.Execution.Signalr.Services
{
    public class DebugSignalrProtocolAdapter : IDebugSignalrProtocolAdapter
    {
        protected readonly ISignalrCommandExecutor _commandExecutor;

        public DebugSignalrProtocolAdapter(ISignalrCommandExecutor commandExecutor)
        {
            _commandExecutor = commandExecutor;
        }

        /// <summary>
        /// Does nothing here; subclasses override it to prepare before commands are sent.
        /// </summary>
        public virtual void Setup() {}

        public virtual Task ExecuteStartCommandAsync(ExecutionStartOptionsSlim startOptions, CancellationToken cancellationToken = default)
        {
            // Every start goes through this adjustment, so no override of the command body can
            // skip it.
            startOptions = AdjustExecutionStartOptions(startOptions);

            var command = new ExecutorCommand<ExecutionStartOptionsSlim> {
                Argument1 = startOptions
            };

            return ExecuteCommandWithoutResultAsync(ExecutorCommandType.Start, command, cancellationToken);
        }

        public virtual Task ExecuteStepOutCommandAsync()
        {
            return ExecuteCommandWithoutResultAsync(ExecutorCommandType.StepOut);
        }

        /// <summary>
        /// A null command becomes an empty ExecutorCommand, which lets argument-free commands such
        /// as StepOut be sent.
        /// </summary>
        public virtual Task ExecuteCommandWithoutResultAsync(ExecutorCommandType commandType, ExecutorCommand command = null, CancellationToken cancellationToken = default)
        {
            if (command is null)
                command = new ExecutorCommand();

            // Callers see only completion or failure; the Exception-typed reply value is dropped.
            return _commandExecutor.ExecuteWaitResultAsync<Exception>(commandType, command, cancellationToken);
        }

        /// <summary> Studio MessageHandler should have this parser implemented. Based on jsonCommand,
        /// our consumer splits all types of commands </summary>
        public virtual ExecutorCommand<TrackReceivedArgs> GetTrackRecordCommand(string jsonCommand)
        {
            // Returns null for a JSON null payload and throws on malformed JSON; the other two
            // parsers behave the same.
            return JsonConvert.DeserializeObject<ExecutorCommand<TrackReceivedArgs>>(jsonCommand);
        }

        /// <summary> Studio MessageHandler should have this parser implemented. Based on jsonCommand,
        /// our consumer splits all types of commands </summary>
        public virtual ExecutorCommand<ExceptionReceivedArgs> GetExceptionRecordCommand(string jsonCommand)
        {
            return JsonConvert.DeserializeObject<ExecutorCommand<ExceptionReceivedArgs>>(jsonCommand);
        }

        /// <summary> Studio MessageHandler should have this parser implemented. Based on jsonCommand,
        /// our consumer splits all types of commands </summary>
        public virtual ExecutorCommand<LocalsArgs> GetLocalsCommand(string jsonCommand)
        {
            return JsonConvert.DeserializeObject<ExecutorCommand<LocalsArgs>>(jsonCommand);
        }

        private static ExecutionStartOptionsSlim AdjustExecutionStartOptions(ExecutionStartOptionsSlim startOptions)
        {
            // Needs a non-null JobModel. The install result on startOptions is replaced by its
            // NoPackages() form.
            startOptions.JobModel.InstallResult = startOptions.JobModel.InstallResult.NoPackages();
            return startOptions;
        }
    }
}
