/*
 * Adapts debug commands to one SignalR protocol version: it parses the start command from JSON,
 * builds numbered commands for track, exception and locals notifications, and provides a recovery
 * service for replaying notifications.
 */
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.SignalR.Models;

namespace UiPath.RemoteDebugging.Agent.SignalR;

public interface IDebugSignalrProtocolAdapter
{
    bool UseCommandSplitting { get; }

    void Setup();

    INotificationCommandsRecoveryService GetNotificationCommandsRecoveryService();

    ExecutorCommand<ExecutionStartOptionsSlim> GetStartCommand(string jsonCommand);

    ExecutorCommand GetTrackRecordCommand(int commandId, TrackReceivedArgs args);

    ExecutorCommand GetExceptionRecordCommand(int commandId, ExceptionReceivedArgs args);

    ExecutorCommand GetLocalsCommand(int commandId, LocalsArgs args);
}
