using System.Runtime.InteropServices;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// The window the user was last in before the program: the trigger provider tells of each activated window (the
/// program's own aside, which the trigger provider leaves out), and its data (node, application, input kind) is
/// read once when asked for and kept until another window is activated. While a copy or paste waits, that window is
/// highlighted by the application overlay.
/// </summary>
internal class ActiveWindowProvider : IActiveWindowProvider, IActiveWindowListener
{
    private readonly IApplicationInteractionProvider _applicationInteractionProvider;
    private readonly IDriverService _driverService;
    private readonly IActiveWindowDataService _activeWindowDataService;
    private readonly ITaggedLogger _logger;
    private readonly object _lock = new();
    private IntPtr _lastWindowHandle;
    private ActiveWindowData _lastActiveWindowData;

    public ActiveWindowProvider(
        IWindowManager windowManager,
        IApplicationInteractionProvider applicationInteractionProvider,
        IDriverService driverService,
        IDispatcherService dispatcherService,
        IConfigService configService,
        IActiveWindowTriggerProvider activeWindowTriggerProvider,
        ITaggedLoggerFactory loggerFactory,
        INodeLimitationsService nodeLimitationsService,
        IActiveWindowDataService activeWindowDataService)
    {
        _applicationInteractionProvider = applicationInteractionProvider;
        _driverService = driverService;
        _activeWindowDataService = activeWindowDataService;
        _logger = loggerFactory.Create<ActiveWindowProvider>();
        activeWindowTriggerProvider.RegisterListener(this);
    }

    public event EventHandler<EventArgs> ActiveWindowChanged;

    public void Activated(string processName, nint hwnd)
    {
        lock (_lock)
        {
            if (_lastWindowHandle == hwnd)
            {
                return;
            }

            _lastWindowHandle = hwnd;
            _lastActiveWindowData = null;
        }

        ActiveWindowChanged?.Invoke(this, EventArgs.Empty);
    }

    public async Task StartHighlightActiveWindowAsync(bool isSource)
    {
        var data = await GetLastActiveWindowDataAsync();
        if (data?.ApplicationNode == null)
        {
            return;
        }

        await _applicationInteractionProvider.ShowOverlayAsync(new AppOverlayInfo
        {
            Node = data.ApplicationNode,
            Type = ApplicationOverlayType.Default
        });
    }

    public void StopHighlightActiveWindow() => _applicationInteractionProvider.HideOverlay();

    public async Task<ActiveWindowData> GetLastActiveWindowDataAsync() =>
        GetLastActiveWindowData() ?? await LoadActiveWindowDataAsync();

    public ActiveWindowData GetLastActiveWindowData()
    {
        lock (_lock)
        {
            return _lastActiveWindowData;
        }
    }

    /// <summary>The last window's data, or (when it may not be used) the data of the window in front now.</summary>
    public async Task<ActiveWindowData> GetCurrentActiveWindowDataAsync(CancellationToken token, bool canUseLastActiveWindow = true)
    {
        if (canUseLastActiveWindow)
        {
            return await GetLastActiveWindowDataAsync();
        }

        return await LoadAsync(NativeMethods.GetForegroundWindow(), token);
    }

    public Task<ActiveWindowData?> LoadActiveWindowDataAsync()
    {
        IntPtr handle;
        lock (_lock)
        {
            handle = _lastWindowHandle;
        }

        return LoadAsync(handle, CancellationToken.None);
    }

    /// <summary>Reads the last window's data again when the window it was read from is no longer the one in front.</summary>
    public async Task VerifyLastActiveWindowDataAsync(CancellationToken token)
    {
        var foreground = NativeMethods.GetForegroundWindow();
        IntPtr handle;
        lock (_lock)
        {
            handle = _lastWindowHandle;
        }

        if (foreground != IntPtr.Zero && foreground != handle && !IsOwnWindow(foreground))
        {
            Activated(null, foreground);
            await LoadAsync(foreground, token);
        }
    }

    private async Task<ActiveWindowData?> LoadAsync(IntPtr handle, CancellationToken token)
    {
        if (handle == IntPtr.Zero)
        {
            return null;
        }

        var node = _driverService.GetFromWindowHandle(handle.ToInt32());
        if (node == null)
        {
            _logger.Warning?.Write($"No node for the window {handle}.");
            return null;
        }

        var data = await _activeWindowDataService.GetActiveWindowDataAsync(node, token)
                   ?? new ActiveWindowData { Node = node, ApplicationNode = node };
        lock (_lock)
        {
            if (_lastWindowHandle == handle)
            {
                _lastActiveWindowData = data;
            }
        }

        return data;
    }

    private static bool IsOwnWindow(IntPtr handle)
    {
        NativeMethods.GetWindowThreadProcessId(handle, out var processId);
        return processId == (uint)System.Diagnostics.Process.GetCurrentProcess().Id;
    }

    private static class NativeMethods
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);
    }
}
