/*
 * SignalR hub that browser clients call to join or leave named groups. The dispatcher sends each
 * event to exactly one group, so these calls decide which events a connection receives. Blank
 * group names are ignored. Failures are logged with the connection and user details, then rethrown
 * to the client.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Extensions;

namespace UiPath.TestManagementHub.SignalR.Hubs;

/// <summary>
/// Only authenticated connections can reach this hub and call its methods.
/// </summary>
[Authorize]
public sealed class SignalRHub : Hub
{
    private readonly ILogger<SignalRHub> _logger;

    public SignalRHub(ILogger<SignalRHub> logger)
    {
        _logger = logger;
    }

    public async Task Subscribe(string groupName)
    {
        // A null, empty or whitespace name returns without error, so the client sees success
        // although nothing changed.
        if (groupName.IsNullOrWhiteSpace())
        {
            return;
        }

        try
        {
            // Group membership is stored per connection id, and SignalR does not keep it across a
            // reconnect, so a client that reconnects must call Subscribe again.
            await Groups.AddToGroupAsync(Context.ConnectionId, groupName);
            _logger.LogInformation("{Feature} - {Method}: Subscribed to group: '{GroupName}'", SignalRConstants.FeatureName, $"{nameof(SignalRHub)}.{nameof(Subscribe)}()", groupName);
        }
        catch (Exception ex)
        {
            _logger.LogError(
                "Error in SignalRHub.subscribe() :- {ConnectionId}, {User}, {UserIdentifier}, Group: {GroupName}, Error: {Error}",
                Context.ConnectionId,
                Context.User,
                Context.UserIdentifier,
                groupName,
                ex.GetDetails());
            // The exception is rethrown so the client's invocation fails instead of assuming it is
            // subscribed.
            throw;
        }
    }

    public async Task Unsubscribe(string groupName)
    {
        if (groupName.IsNullOrWhiteSpace())
        {
            return;
        }

        try
        {
            // Passing ConnectionAborted cancels the removal if the connection drops while it is in
            // progress.
            await Groups.RemoveFromGroupAsync(Context.ConnectionId, groupName, Context.ConnectionAborted);
            _logger.LogInformation("{Feature} - {Method}: Unsubscribed from group: {GroupName}", SignalRConstants.FeatureName, $"{nameof(SignalRHub)}.{nameof(Unsubscribe)}()", groupName);
        }
        catch (Exception ex)
        {
            _logger.LogError(
                "Error in SignalRHub.unsubscribe() :- {ConnectionId}, {User}, {UserIdentifier}, Group: {GroupName}, Error: {Error}",
                Context.ConnectionId,
                Context.User,
                Context.UserIdentifier,
                groupName,
                ex.GetDetails());
            // The exception is rethrown so the client learns the unsubscribe failed.
            throw;
        }
    }
}
