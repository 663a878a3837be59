/*
 * Factory that creates mouse hook monitors and lists existing monitors as an IEnumerable through
 * GetMonitors.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IMouseEventHookMonitorBuilder
    {
        IMouseEventHookMonitor CreateMonitor();

        IEnumerable<IMouseEventHookMonitor> GetMonitors();
    }
}
