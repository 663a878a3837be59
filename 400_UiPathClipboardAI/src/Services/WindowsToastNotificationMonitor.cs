/*
 * A toast-notification monitor exposes an Activated event raised through a private helper, and the
 * builder returns a new monitor on each CreateMonitor call.
 */
using UiPath.ClipboardAI.Services.Contracts;

namespace UiPath.ClipboardAI.Services;

internal class WindowsToastNotificationMonitor : IWindowsToastNotificationMonitor
{
    public event EventHandler Activated;

    public void Dispose()
    {
    }

    private void OnActivated()
    {
        this.Activated?.Invoke(this, EventArgs.Empty);
    }
}

internal class WindowsToastNotificationMonitorBuilder : IWindowsToastNotificationMonitorBuilder
{
    public IWindowsToastNotificationMonitor CreateMonitor()
    {
        return new WindowsToastNotificationMonitor();
    }
}
