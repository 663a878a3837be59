/*
 * Turns user-account events into notification emails, sent as SendEmailCommand messages over the
 * service bus. When a user is activated, that user is told by email that their authorization
 * request was approved. When activation is requested, each non-blank admin address from the user
 * service is emailed about the request. Both paths put the frontend absolute URL into a Markdown
 * body taken from resources, skip sending when there is no recipient, and log send failures rather
 * than rethrowing them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Notification.Abstractions.Commands;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.UserManagement.Abstractions.Events;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.UserManagement.Services.Impl;

public class UserEventHandler : BaseEventHandler,
    IHandle<UserActivated>,
    IHandle<UserActivationRequested>
{
    private readonly ILogger<UserEventHandler> _logger;
    private readonly ISimpleServiceBus _simpleServiceBus;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly IApplicationRoutingService _applicationRoutingService;

    public UserEventHandler(
        ILogger<UserEventHandler> logger,
        ISimpleServiceBus simpleServiceBus,
        IServiceScopeFactory serviceScopeFactory,
        IApplicationRoutingService applicationRoutingService) : base(simpleServiceBus)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _simpleServiceBus = simpleServiceBus ?? throw new ArgumentNullException(nameof(simpleServiceBus));
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
        _applicationRoutingService = applicationRoutingService ?? throw new ArgumentNullException(nameof(applicationRoutingService));
    }

    public async Task Handle(UserActivated message)
    {
        _logger.LogInformation($"Handling event {nameof(UserActivated)}: {message}");

        // A null or empty email ends handling with only an info log, so no command is built for
        // users without an address.
        if (string.IsNullOrEmpty(message.Email))
        {
            _logger.LogInformation($"No email associated with user '{message.Id}' - {message}");
            return;
        }

        var frontendUrl = _applicationRoutingService.GetFrontendAbsoluteUrl();

        // The only recipient is the activated user, and the resource body gets the frontend URL as
        // its {0} argument.
        var sendEmailCommand = new SendEmailCommand
        {
            Recipients = [message.Email],
            Format = EmailTextFormat.Markdown,
            Body =  string.Format(Resources.Notification_Email_Body_YourAuthorizationRequestHasBeenApproved, frontendUrl),
            Subject = Resources.Notification_Email_Subject_YourAuthorizationRequestHasBeenApproved,
        };

        // Send failures are logged and swallowed, so the exception does not propagate out of
        // Handle.
        try
        {
            await _simpleServiceBus.Send(sendEmailCommand);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to send the email: {Message}", message);
        }
    }

    public async Task Handle(UserActivationRequested message)
    {
        _logger.LogInformation($"Handling event {nameof(UserActivationRequested)}: {message}");

        // IUserService is resolved from a new scope created for each message, and the using
        // disposes that scope when Handle returns.
        using var scope = _serviceScopeFactory.CreateScope();

        var userService = scope.ServiceProvider.GetRequiredService<IUserService>();
        // If the service returns null, ?. gives null instead of throwing. Blank or whitespace
        // addresses are filtered out, so ["a@x", " "] becomes ["a@x"] and a list of only blanks
        // reaches the check below empty.
        var adminEmails = (await userService.GetAdminEmailAddressesAsync())?.Where(x => !string.IsNullOrWhiteSpace(x)).ToList();

        if (adminEmails.IsNullOrEmpty())
        {
            _logger.LogInformation("No admin emails found: {Message}", message);
            return;
        }

        var frontendUrl = _applicationRoutingService.GetFrontendAbsoluteUrl();

        // The format arguments fill the body in order: first name as {0}, last name as {1},
        // frontend URL as {2}.
        var sendEmailCommand = new SendEmailCommand
        {
            Recipients = adminEmails,
            Subject = Resources.Notification_Email_Subject_TestManagerAuthorizationRequest,
            Format = EmailTextFormat.Markdown,
            Body = string.Format(
                Resources.Notification_Email_Body_UserRequestedAuthorizationForInstance,
                message.FirstName,
                message.LastName,
                frontendUrl
            )
        };

        // As in the activation handler, a send failure is only logged together with the triggering
        // event.
        try
        {
            await _simpleServiceBus.Send(sendEmailCommand);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to send the email: {Message}", message);
        }
    }
}
