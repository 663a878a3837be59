/*
 * Contract for holding a lock on a web project: entering, refreshing and exiting each return lock
 * event data, LockChanged reports changes, and IDisposable adds Dispose.
 */
using System;
using System.Threading.Tasks;

using UiPath.Studio.WebProjects.Models;

namespace UiPath.Studio.WebProjects.Services
{
    internal interface IWebProjectLockMonitor : IDisposable
    {
        bool IsEnabled { get; }

        event EventHandler<WebProjectLockEventArgs> LockChanged;

        Task<WebProjectLockEventArgs> TryEnterAsync(WebProject webProject, bool forced = false);

        Task<WebProjectLockEventArgs> RefreshAsync(bool forced = false);

        Task<WebProjectLockEventArgs> TryExitAsync();
    }
}
