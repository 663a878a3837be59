/*
 * Circuit breaker options: how many failures are tolerated before breaking, and how long the break
 * lasts in milliseconds.
 */
namespace UiPath.Core.Resiliency.Definition
{
    public interface ICircuitBreakerPolicyConfig
    {
        int HandledEventsAllowedBeforeBreaking { get; set; }
        int BreakDurationMS { get; set; }
    }
}
