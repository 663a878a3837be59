/*
 * Static Instance property forwards to an analytics object held by an imported provider.
 */
using UiPath.Core.Nalpeiron;

namespace UiPath.Core.Analytics
{
    public class AnalyticsProvider
    {
        public static IAnalyticsProvider Instance => NalpeironProvider.Analytics;
    }
}
