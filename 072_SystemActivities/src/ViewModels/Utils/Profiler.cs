/*
 * Times named operations and writes "started" and "finished" lines with elapsed milliseconds to
 * the view-model log. Instance is null when ViewModelLogger.Info was null at type initialization.
 * Operation on a null profiler returns Disposable.Empty, so nothing is timed or logged in that
 * case. Callers wrap work in a using block, and disposing the returned object writes the finish
 * line.
 */
using System.Activities.DesignViewModels;
using System.Diagnostics;
using UiPath.StudioWeb.Profiling;

namespace System.Activities.ViewModels.Utils
{
    internal class Profiler
    {
        private Profiler()
        {
        }

        private static readonly Profiler PrivateInstance = new Profiler();

        /// <summary>
        /// Evaluated once, during static initialization, so turning info logging on later does not
        /// make Instance non-null.
        /// </summary>
        public static readonly Profiler Instance = ViewModelLogger.Info != null
            ? PrivateInstance
            : null;
    }

    internal static class ProfilerExt
    {
        /// <summary>
        /// methodName defaults to the calling member's name through CallerMemberName; details is
        /// appended only to the start line.
        /// </summary>
        public static IDisposable Operation(this Profiler profiler, Type type, [System.Runtime.CompilerServices.CallerMemberName] string methodName = null, string details = null)
        {
            if (profiler == null)
            {
                return Disposable.Empty;
            }

            var stopWatch = Stopwatch.StartNew();
            // The writer is read again at start and at finish, so if logging is switched off in
            // between, the finish line is dropped without error.
            var eventWriter = ViewModelLogger.Info;
            if (eventWriter != null)
            {
                ViewModelLogger.WriteLine(eventWriter, $"{ProfilerStore.GetDisplayText(type, methodName)} started. {details}");
            }

            return new Disposable(() =>
            {
                stopWatch.Stop();
                var finishWriter = ViewModelLogger.Info;
                if (finishWriter == null)
                {
                    return;
                }

                ViewModelLogger.WriteLine(finishWriter, $"{ProfilerStore.GetDisplayText(type, methodName)} finished ({stopWatch.ElapsedMilliseconds} ms)");
            });
        }
    }
}
