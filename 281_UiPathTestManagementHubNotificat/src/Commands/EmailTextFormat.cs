/*
 * Lists the body formats an email can use, numbered from one.
 */
namespace UiPath.TestManagementHub.Notification.Abstractions.Commands;

public enum EmailTextFormat
{
    Html = 1,
    PlainText = 2,
    Markdown = 3
}
