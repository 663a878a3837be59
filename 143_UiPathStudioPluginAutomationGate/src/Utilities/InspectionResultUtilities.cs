/*
 * Extension methods run a delegate under a Stopwatch and wrap the elapsed time, plus any return
 * value, in an InspectionResult.
 */
using System;
using System.Diagnostics;

namespace UiPath.Studio.Plugin.AutomationGateway.Contracts.Utilities
{
    public static class InspectionResultUtilities
    {
        public static InspectionResult<T> ToInspectionResult<T>(this Func<T> func)
        {
            // Duration comes from ElapsedMilliseconds, which is truncated to whole milliseconds,
            // so a 0.7 ms call reports 0.
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // If func throws, the exception propagates and no InspectionResult is returned.
            T result = func();
            stopWatch.Stop();

            return new InspectionResult<T>
            {
                Result = result,
                Duration = stopWatch.ElapsedMilliseconds
            };
        }

        public static InspectionResult ToInspectionResult(this Action action)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            action();
            stopWatch.Stop();

            return new InspectionResult
            {
                Duration = stopWatch.ElapsedMilliseconds
            };
        }
    }
}
