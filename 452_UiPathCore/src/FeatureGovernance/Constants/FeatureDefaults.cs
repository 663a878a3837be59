/*
 * Constants that LaunchDarklySettings uses as its timeout and probe-interval defaults; the
 * protected constructor blocks direct instantiation.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Core.FeatureGovernance.Constants
{
    [ExcludeFromCodeCoverage]
    internal class FeatureDefaults
    {
        internal const int InitializationTimeout = 5000;
        internal const int InitializationProbeInterval = 300;

        protected FeatureDefaults()
        {
        }
    }
}
