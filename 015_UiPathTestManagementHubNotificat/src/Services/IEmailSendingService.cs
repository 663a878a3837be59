/*
 * Sends the email described by a SendEmailCommand, using server settings the caller has already
 * loaded.
 */
using UiPath.TestManagementHub.Notification.Abstractions.Commands;
using UiPath.TestManagementHub.Notification.Abstractions.Models;

namespace UiPath.TestManagementHub.Notification.Services;

public interface IEmailSendingService
{
    Task SendEmailAsync(SendEmailCommand command, EmailSettings emailSettings);
}
