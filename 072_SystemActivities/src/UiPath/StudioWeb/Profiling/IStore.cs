using System.Collections.Generic;
using System.Reflection;

namespace UiPath.StudioWeb.Profiling
{
    /// <summary>
    /// Where the profiler keeps its timings per method: BlazorStore in the browser, DesktopStore
    /// elsewhere.
    /// </summary>
    internal interface IStore
    {
        void Log(MethodBase methodBase, TimeSpan elapsed);

        IEnumerable<KeyValuePair<MethodBase, ProfilingData>> AsEnumerable();

        void Clear();
    }
}
