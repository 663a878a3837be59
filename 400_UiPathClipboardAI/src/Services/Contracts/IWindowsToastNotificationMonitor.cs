/*
 * Disposable monitor that raises Activated; dispose it to release the monitor.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IWindowsToastNotificationMonitor : IDisposable
    {
        event EventHandler Activated;
    }
}
