/*
 * Handles two bus commands: sending emails and publishing notifications. Each handler opens its
 * own DI scope, so scoped services are resolved fresh for each message and disposed when the
 * handler returns. Email sending first reads email settings through a setting-service proxy and
 * stops quietly when none are stored; notifications go straight to the notification service.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Notification.Abstractions.Commands;
using UiPath.TestManagementHub.Notification.Abstractions.Models;
using UiPath.TestManagementHub.Notification.Services;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.Notification.ProcessManagers;

public class NotificationProcessManager : BaseProcessManager,
                                          ICommandHandler<SendEmailCommand>,
                                          ICommandHandler<SendNotification>
{
    private readonly ILogger<NotificationProcessManager> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public NotificationProcessManager(
        ISimpleServiceBus simpleServiceBus,
        ILogger<NotificationProcessManager> logger,
        IServiceScopeFactory serviceScopeFactory) : base(simpleServiceBus)
    {
        _logger = logger;
        _serviceScopeFactory = serviceScopeFactory;
    }

    public async Task Handle(SendEmailCommand message)
    {
        _logger.LogInformation($"Handling command {nameof(SendEmailCommand)}: {message}");

        using var scope = _serviceScopeFactory.CreateScope();

        var settingServiceProxy = scope.ServiceProvider.GetService<IServiceProxy<ISettingService>>();
        EmailSettings emailSettings;

        try
        {
            // A missing settings record surfaces as CustomNotFoundException, which is treated as
            // email being switched off rather than as an error, so the command completes without
            // sending.
            emailSettings = await settingServiceProxy.Service.GetAsync<EmailSettings>();
        }
        catch (CustomNotFoundException)
        {
            _logger.LogDebug("No email server configured. No emails sent.");
            return;
        }

        // Resolved only after settings are found, so no sending service is built when email is not
        // configured.
        var emailSendingService = scope.ServiceProvider.GetRequiredService<IEmailSendingService>();
        await emailSendingService.SendEmailAsync(message, emailSettings);
    }

    public async Task Handle(SendNotification message)
    {
        // The scope lives until the publish call finishes, so the notification service and its
        // scoped dependencies are disposed afterwards.
        using var scope = _serviceScopeFactory.CreateScope();

        var notificationService = scope.ServiceProvider.GetRequiredService<Abstractions.Services.INotificationService>();

        await notificationService.PublishNotificationAsync(message);
    }
}
