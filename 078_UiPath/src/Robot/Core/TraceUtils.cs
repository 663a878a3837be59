using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;

namespace UiPath.Robot.Core;

public static class TraceUtils
{
    /// <summary>
    /// The process's trace listeners pass only what the level lets through.
    /// </summary>
    public static void SetTraceFilter(System.Diagnostics.SourceLevels level)
    {
        foreach (System.Diagnostics.TraceListener listener in System.Diagnostics.Trace.Listeners)
            listener.Filter = new System.Diagnostics.EventTypeFilter(level);
    }

    /// <summary>
    /// A step whose timing matters (a job's start, a connection), traced as information.
    /// </summary>
    public static void TracePerformanceEvent(string message) =>
        System.Diagnostics.Trace.TraceInformation($"{DateTime.UtcNow:O} {message}");

    /// <summary>
    /// Creates the directory (and its parents) if it is missing; on Windows everyone gets full
    /// control of it, so processes of other accounts can write their files there.
    /// </summary>
    public static void EnsureDirectoryExistsWithEveryoneAccess(string path)
    {
        var directory = Directory.CreateDirectory(path);
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            return;

        var security = directory.GetAccessControl();
        security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl,
            InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
        directory.SetAccessControl(security);
    }
}
