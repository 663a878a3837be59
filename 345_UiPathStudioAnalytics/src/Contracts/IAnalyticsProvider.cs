/*
 * Contract for an analytics sink that reports whether it is enabled and asynchronously tracks
 * events with extra string properties.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.Analytics.Contracts
{
    public interface IAnalyticsProvider
    {
        [System.Obsolete("Please use FireEvent")]
        Task<bool> TrackEvent(AnalyticsEvents evt, AnalyticsPropertiesDictionary extraProperties);

        bool IsEnabled { get; }
    }
}
