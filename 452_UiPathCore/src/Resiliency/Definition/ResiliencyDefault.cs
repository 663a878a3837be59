/*
 * Fallback resiliency values: three retries, a five-second break, and five handled failures before
 * breaking.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Core.Resiliency.Definition
{
    [ExcludeFromCodeCoverage]
    internal static class ResiliencyDefault
    {
        public const int DefaultRetryCount = 3;
        public const int DefaultBreakDurationInMilliSeconds = 5 * 1000;
        public const int DefaultHandledEventsAllowedBeforeBreaking = 5;
    }
}
