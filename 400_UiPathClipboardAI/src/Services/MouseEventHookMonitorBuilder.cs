/*
 * Creates unstarted mouse hook monitors that share the builder's single Win32 service and keeps
 * each one in creation order.
 */
using System.Collections.Generic;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.ClipboardAI.Services
{
    internal class MouseEventHookMonitorBuilder : IMouseEventHookMonitorBuilder
    {
        private readonly List<IMouseEventHookMonitor> _monitors = new();
        private readonly IWin32Service _win32Service;

        public MouseEventHookMonitorBuilder(IWin32Service win32Service)
        {
            _win32Service = win32Service;
        }

        public IMouseEventHookMonitor CreateMonitor()
        {
            var monitor = new MouseEventHookMonitor(_win32Service);
            _monitors.Add(monitor);

            return monitor;
        }

        public IEnumerable<IMouseEventHookMonitor> GetMonitors()
        {
            // Returns the live list rather than a copy, so the result also reflects monitors
            // created after this call.
            return _monitors;
        }
    }
}
