/*
 * Keeps recent notification commands in a fixed-size ring indexed by command Id, so a client can
 * ask again for a range it missed. A recovery request returns a contiguous run of Ids, starting at
 * the requested index and ending at the requested end or at the first gap.
 */
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.RemoteDebugging.Agent.SignalR.Models;

namespace UiPath.RemoteDebugging.Agent.SignalR;

public class NotificationCommandsRecoveryService : INotificationCommandsRecoveryService
{
    private const int MaxEntries = 5000;
    private readonly int _maxEntries;
    private readonly NotificationCommandEntry[] _cache;

    public NotificationCommandsRecoveryService(int maxEntries = MaxEntries)
    {
        _maxEntries = maxEntries;
        _cache = new NotificationCommandEntry[_maxEntries];
    }

    public void AddNotificationCommand(
        ExecutorCommandType commandType,
        ExecutorCommand command = null)
    {
        if (command == null)
            return;

        // With 5000 slots, Id 5003 goes to slot 3 and overwrites the entry for Id 3.
        var index = command.Id % _maxEntries;

        _cache[index] = new NotificationCommandEntry
        {
            CommandType = commandType,
            Command = command,
            Timestamp = DateTime.UtcNow,
        };
    }

    public List<NotificationCommandEntry> GetNotificationCommands(RecoverNotificationsArgs? recoverNotificationsArgs)
    {
        var notifications = new List<NotificationCommandEntry>();

        if (recoverNotificationsArgs == null)
            return notifications;

        // Max skips empty slots. If every slot is empty it yields null, the comparison below is
        // false, the loop finds nothing and the "not found" exception is thrown.
        var maxCurrentNotificationIndex = _cache.Max(e => e?.Command?.Id);

        // check if we have all the notifications requested
        var start = recoverNotificationsArgs.NotificationIndexStart;
        if (start > maxCurrentNotificationIndex)
            return notifications;

        var end = recoverNotificationsArgs.NotificationIndexEnd ?? int.MaxValue;

        var index = start;
        // Stops at an empty slot, at a slot that now holds a different Id after wrap-around, or
        // once past end. Example: with Ids 10–14 cached, a request for 12–20 collects 12, 13 and
        // 14, then fails the end check below.
        while (true)
        {
            var command = _cache[index % _maxEntries];

            if (command == null || command.Command.Id != index || index > end)
                break;

            notifications.Add(command);
            index++;
        }

        // A request is an error unless at least its start entry is still cached.
        if (notifications.Count == 0 )
            throw new ArgumentOutOfRangeException(nameof(recoverNotificationsArgs.NotificationIndexStart), "Could not find requested notifications");

        // A request with no end accepts whatever contiguous run was found; one with an explicit
        // end must have reached it exactly.
        if (end != int.MaxValue && end != index - 1)
            throw new ArgumentOutOfRangeException(nameof(recoverNotificationsArgs.NotificationIndexEnd),"Could not find all requested notifications");

        return notifications;
    }
}
