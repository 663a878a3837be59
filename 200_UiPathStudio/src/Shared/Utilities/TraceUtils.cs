using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace UiPath.Studio.Shared.Utilities
{
    /// <summary>
    /// Traces the steps of cross-domain work (an app domain's creation, a remote service's setup and
    /// disposal): the instance's type, the calling member and a step name. Tracing never throws.
    /// </summary>
    public static class TraceUtils
    {
        public static void TryTraceAccess(object instance, string message = null, [CallerMemberName] string memberName = null)
        {
            try
            {
                // A string instance names the step's subject itself (such as a domain's name).
                var subject = instance as string ?? instance?.GetType().FullName;
                Trace.WriteLine(string.IsNullOrEmpty(message)
                    ? $"{subject}.{memberName}"
                    : $"{subject}.{memberName}: {message}");
            }
            catch (Exception)
            {
                // The object may be a proxy whose domain is already gone; the trace is skipped.
            }
        }
    }
}
