/*
 * Records notification commands by type, where the command itself is optional, and returns the
 * stored entries that a recovery request asks for.
 */
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.RemoteDebugging.Agent.SignalR.Models;

namespace UiPath.RemoteDebugging.Agent.SignalR;

public interface INotificationCommandsRecoveryService
{
    void AddNotificationCommand(ExecutorCommandType commandType, ExecutorCommand? command = null);
    List<NotificationCommandEntry> GetNotificationCommands(RecoverNotificationsArgs recoverNotificationsArgs);
}
