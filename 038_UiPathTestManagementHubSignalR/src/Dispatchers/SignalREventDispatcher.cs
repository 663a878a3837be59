/*
 * Sends a SignalR event to every connection in the event's group. The send and its success log
 * both run inside Retry.IfThrowsAsync. Any exception that escapes the retry is logged and
 * swallowed, so DispatchAsync never faults its caller.
 */
using System;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.SignalR.Abstractions.SignalREvents;
using UiPath.TestManagementHub.SignalR.Hubs;

namespace UiPath.TestManagementHub.SignalR.Dispatchers;
public sealed class SignalREventDispatcher : ISignalREventDispatcher
{
    private readonly IHubContext<SignalRHub> _hubContext;
    private readonly ILogger<ISignalREventDispatcher> _logger;

    public SignalREventDispatcher(IHubContext<SignalRHub> hubContext, ILogger<ISignalREventDispatcher> logger)
    {
        _hubContext = hubContext;
        _logger = logger;
    }

    public async Task DispatchAsync(SignalREventBase updateEvent)
    {
        try
        {
            await Retry.IfThrowsAsync(async () =>
            {
                // The group id picks the recipients, the event name becomes the client method to
                // invoke, and the ToString() text is its single argument.
                await _hubContext.Clients.Group(updateEvent.GetGroupId())
                                 .SendAsync(updateEvent.GetName(), updateEvent.ToString());
                // Logged inside the lambda, so success is recorded only after a SendAsync that did
                // not throw.
                _logger.LogInformation("{Feature} - {Method}: Dispatched '{EventName}' to group '{GroupId}'.", SignalRConstants.FeatureName, $"{nameof(SignalREventDispatcher)}.{nameof(DispatchAsync)}()", updateEvent.GetName(), updateEvent.GetGroupId());
            }, _logger);
        }
        catch (Exception ex)
        {
            // A caller awaiting this still completes normally even when no client got the event;
            // only this log shows the failure.
            _logger.LogError("Error in sending update of the event: {EventName}, {EventDetails}, {Error}", updateEvent.GetName(), updateEvent.ToString(), ex.GetDetails());
        }
    }
}
