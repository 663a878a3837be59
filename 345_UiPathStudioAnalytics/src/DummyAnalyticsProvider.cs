using System.Threading.Tasks;
using UiPath.Studio.Analytics.Contracts;

namespace UiPath.Studio.Analytics
{
    /// <summary>
    /// Provider that reports analytics as off and accepts every event without sending anything.
    /// </summary>
    public class DummyAnalyticsProvider : IAnalyticsProvider
    {
        /// <summary>
        /// Returns if we are enabled or not.
        /// </summary>
        public bool IsEnabled => false;

        /// <summary>
        /// Completes at once with true, so callers see success even though nothing is tracked.
        /// </summary>
        public Task<bool> TrackEvent(
            AnalyticsEvents evt,
            AnalyticsPropertiesDictionary extraProperties)
        { return Task.FromResult(true); }
    }
}
