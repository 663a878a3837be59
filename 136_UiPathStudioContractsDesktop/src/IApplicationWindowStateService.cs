using System;
using System.Threading.Tasks;
using System.Windows;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// The state of the studio's main window: minimized, normal or maximized, brought to the
    /// front, flashed in the taskbar; changes the studio makes itself run inside an internal
    /// state change scope.
    /// </summary>
    public interface IApplicationWindowStateService
    {
        event EventHandler<WindowState> WindowStateChanged;

        event EventHandler ApplicationWindowReady;

        WindowState WindowState { get; }

        bool MinimizeOnRun { get; }

        IntPtr Handle { get; }

        bool IsInternalStateChangeScope { get; }

        void TriggerApplicationWindowReady();

        void FlashTaskBarIconIfInactive();

        void SetMainWindowState(WindowState state);

        Task SetMainWindowStateAsync(WindowState state);

        Task BringMainWindowToFront();

        IDisposable BeginInternalStateChangeScope();
    }
}
