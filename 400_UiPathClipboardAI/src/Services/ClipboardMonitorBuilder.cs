/*
 * Builds ClipboardMonitor instances from shared services and one logger, so callers supply only
 * the window handle.
 */
using UiPath.ClipboardAI.Services.Contracts;
using System;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.ClipboardAI.Services;

internal class ClipboardMonitorBuilder : IClipboardMonitorBuilder
{
    private readonly IWin32Service _win32Service;
    private readonly IClipboardService _clipboardService;
    private readonly IWindowMessageHookFactory _hookFactory;
    private readonly ITaggedLogger _logger;

    public ClipboardMonitorBuilder(IWin32Service win32Service, IClipboardService clipboardService, IWindowMessageHookFactory hookFactory, ITaggedLoggerFactory loggerFactory)
    {
        _win32Service = win32Service;
        _hookFactory = hookFactory;
        _clipboardService = clipboardService;
        // The logger is created once, under the name ClipboardMonitor, and shared by every monitor
        // built here.
        loggerFactory.TryCreate("ClipboardMonitor", out _logger);
    }

    /// <summary>
    /// Each call builds a new monitor that starts listening at once; the caller owns it and must
    /// dispose it to remove the hook and the listener.
    /// </summary>
    public IClipboardMonitor CreateMonitor(IntPtr hWnd)
    {
        return new ClipboardMonitor(hWnd, _win32Service, _clipboardService, _hookFactory, _logger);
    }
}
