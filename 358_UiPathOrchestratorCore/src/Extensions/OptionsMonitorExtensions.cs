using Microsoft.Extensions.Options;

namespace UiPath.Orchestrator.Core.Extensions
{
    /// <summary>
    /// Queues and processes configure the same options apart: the named options "Queues" and
    /// "Releases".
    /// </summary>
    public static class OptionsMonitorExtensions
    {
        public const string QueuesOptionsName = "Queues";

        public const string ReleasesOptionsName = "Releases";

        public static T GetQueuesOptions<T>(this IOptionsMonitor<T> options) => options.Get(QueuesOptionsName);

        public static T GetReleasesOptions<T>(this IOptionsMonitor<T> options) => options.Get(ReleasesOptionsName);
    }
}
