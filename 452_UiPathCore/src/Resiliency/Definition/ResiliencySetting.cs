/*
 * One object that configures both the retry policy and the circuit breaker policy, starting from
 * the ResiliencyDefault values, so the same instance can be passed to each policy builder.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Core.Resiliency.Definition
{
    [ExcludeFromCodeCoverage]
    public class ResiliencySetting : IRetryPolicyConfig, ICircuitBreakerPolicyConfig
    {
        public int RetryCount { get; set; } = ResiliencyDefault.DefaultRetryCount;
        public int BreakDurationMS { get; set; } = ResiliencyDefault.DefaultBreakDurationInMilliSeconds;
        public int HandledEventsAllowedBeforeBreaking { get; set; } = ResiliencyDefault.DefaultHandledEventsAllowedBeforeBreaking;
    }
}
