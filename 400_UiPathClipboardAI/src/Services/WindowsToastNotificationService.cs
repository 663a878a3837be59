/*
 * Implements the toast notification service; its show method accepts a title and description.
 */
using UiPath.ClipboardAI.Services.Contracts;

namespace UiPath.ClipboardAI.Services;

internal class WindowsToastNotificationService : IWindowsToastNotificationService
{
    public void ShowToastNotification(string title, string description)
    {
    }
}
