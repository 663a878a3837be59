/*
 * Carries one email as a command message: its subject, its body and the body's format, its
 * recipients and its linked resources.
 */
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Notification.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Notification.Abstractions.Commands;

public class SendEmailCommand : CommandBase
{
    /// <summary>
    /// Left unset, Format holds 0, which matches no named format.
    /// </summary>
    public EmailTextFormat Format { get; set; }

    public IList<string> Recipients { get; set; } = [];

    public IEnumerable<EmailLinkedResourceDto> LinkedResources { get; set; }

    public string Body { get; set; }

    public string Subject { get; set; }
}
