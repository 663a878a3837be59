using System;
using System.Diagnostics;

namespace UiPath.Studio.Plugin.Workflow.Patches
{
    /// <summary>
    /// Tells that a framework patch could not do its work (the message says why); the failure is
    /// traced and raised to whoever shows it.
    /// </summary>
    internal static class FrameworkPatchEvent
    {
        public static event EventHandler<string> PatchFailed;

        public static void RaisePatchFailed(string message)
        {
            Trace.TraceWarning(message);
            PatchFailed?.Invoke(null, message);
        }
    }
}
