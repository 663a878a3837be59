/*
 * Factory with one method that creates a toast notification monitor.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IWindowsToastNotificationMonitorBuilder
    {
        IWindowsToastNotificationMonitor CreateMonitor();
    }
}
