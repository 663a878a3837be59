/*
 * Attaches a WPF message hook to an existing native window for the object's lifetime and removes
 * the same stored callback on Dispose. When the handle has no HwndSource, both steps are skipped.
 * The factory builds one hook per call.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Interop;

using UiPath.ClipboardAI.Services.Contracts;

namespace UiPath.ClipboardAI.Services;

[ExcludeFromCodeCoverage]
internal class WindowMessageHook : IDisposable
{
    private readonly HwndSource _hWndSource;
    private readonly HwndSourceHook _callback;

    public WindowMessageHook(IntPtr hWnd, HwndSourceHook callback)
    {
        _callback = callback;

        _hWndSource = HwndSource.FromHwnd(hWnd);
        _hWndSource?.AddHook(_callback);
    }

    public void Dispose()
    {
        _hWndSource?.RemoveHook(_callback);
    }
}

[ExcludeFromCodeCoverage]
internal class WindowMessageHookFactory : IWindowMessageHookFactory
{
    public IDisposable CreateHook(IntPtr hWnd, HwndSourceHook callback)
    {
        return new WindowMessageHook(hWnd, callback);
    }
}
