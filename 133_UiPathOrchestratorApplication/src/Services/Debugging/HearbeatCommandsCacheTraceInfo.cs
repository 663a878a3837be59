/*
 * Four integer counters, each starting at zero, named for found, added, skipped and invalidated
 * entries.
 */
using System.Collections.Concurrent;

namespace UiPath.Orchestrator.Application.Services.Debugging
{
    public class HearbeatCommandsCacheTraceInfo
    {
        public int Found { get; set; }

        public int Added { get; set; }

        public int Skipped { get; set; }

        public int Invalidated { get; set; }

        public HearbeatCommandsCacheTraceInfo()
        {
        }
    }
}
