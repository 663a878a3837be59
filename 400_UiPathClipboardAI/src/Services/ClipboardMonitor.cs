/*
 * Watches the clipboard on behalf of one window. The constructor attaches a message hook to the
 * window and registers it as a clipboard listener, and Dispose removes both. Each notification
 * tries to read link and CSV data through TryGetExcelData and raises ClipboardUpdated only when
 * that read succeeds.
 */
using System;
using System.Windows.Interop;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.ClipboardAI.Services;

internal class ClipboardMonitor : IClipboardMonitor, IDisposable
{
    private readonly IWin32Service _win32Service;
    private readonly IClipboardService _clipboardService;
    private readonly ITaggedLogger _logger;
    private readonly IDisposable _hook;

    private readonly IntPtr _hWnd;

    public ClipboardMonitor(
        IntPtr hWnd,
        IWin32Service win32Service,
        IClipboardService clipboardService,
        IWindowMessageHookFactory hookFactory,
        ITaggedLogger logger)
    {
        _win32Service = win32Service;
        _clipboardService = clipboardService;
        _logger = logger;
        _hWnd = hWnd;
        // The hook goes on first and the listener second; Dispose undoes them in the same order.
        _hook = hookFactory.CreateHook(_hWnd, WindowWndProc);
        _win32Service.AddClipboardListener(_hWnd);
    }

    public event EventHandler<ClipboardUpdatedEventArgs> ClipboardUpdated;

    public void Dispose()
    {
        _hook.Dispose();
        _win32Service.RemoveClipboardListener(_hWnd);
    }

    private IntPtr WindowWndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        // Only message 797 is acted on; every message returns zero and handled is never set.
        if (msg != 797)
        {
            return IntPtr.Zero;
        }

        _logger.Info?.Write($"{nameof(WindowWndProc)} ::: ClipboardUpdated");
        // Clipboard contents that TryGetExcelData rejects raise no event; only the log line
        // records the change.
        if (_clipboardService.TryGetExcelData(out ExcelLinkAddress excelLinkAddress, out CsvData excelData))
        {
            ClipboardUpdated?.Invoke(this, new ClipboardUpdatedEventArgs(excelLinkAddress, excelData));
        }

        return IntPtr.Zero;
    }
}
