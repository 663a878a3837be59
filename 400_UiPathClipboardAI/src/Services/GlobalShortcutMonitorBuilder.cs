/*
 * Builds GlobalShortcutMonitor instances for a given window handle. It passes on its shared Win32
 * service and hook factory. It also passes one logger, which it creates once under the monitor's
 * class name and reuses for every monitor it builds.
 */
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.ClipboardAI.Services
{
    internal class GlobalShortcutMonitorBuilder : IGlobalShortcutMonitorBuilder
    {
        private readonly IWin32Service _win32Service;
        private readonly IWindowMessageHookFactory _hookFactory;
        private readonly ITaggedLogger _logger;
        public GlobalShortcutMonitorBuilder(IWin32Service win32Service, IWindowMessageHookFactory hookFactory, ITaggedLoggerFactory loggerFactory)
        {
            _win32Service = win32Service;
            _hookFactory = hookFactory;
            // The logger comes from TryCreate once here and is shared by all monitors this builder
            // creates.
            loggerFactory.TryCreate(nameof(GlobalShortcutMonitor), out _logger);
        }
        public IGlobalShortcutMonitor CreateMonitor(nint hWnd)
        {
            return new GlobalShortcutMonitor(hWnd, _win32Service, _hookFactory, _logger);
        }
    }
}
