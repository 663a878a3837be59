/*
 * Shows a Windows toast notification from a title string and a description string.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IWindowsToastNotificationService
    {
        void ShowToastNotification(string title, string description);
    }
}
