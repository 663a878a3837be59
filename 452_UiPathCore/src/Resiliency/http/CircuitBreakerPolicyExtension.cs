/*
 * Builds an asynchronous Polly circuit breaker for HTTP responses from the given breaker
 * configuration.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using Polly;
using Polly.CircuitBreaker;
using UiPath.Core.Resiliency.Definition;

namespace UiPath.Core.Resiliency.http
{
    [ExcludeFromCodeCoverage]
    public static class CircuitBreakerPolicyExtension
    {
        public static AsyncCircuitBreakerPolicy<HttpResponseMessage> GetBasicHttpPolicy(ICircuitBreakerPolicyConfig circuitBreakerPolicyConfig)
        {
            // Only results with non-success status codes count here, not exceptions. With the
            // defaults, five such responses in a row open the circuit for 5000 ms, and during that
            // time calls fail at once.
            return Policy
                .HandleResult<HttpResponseMessage>(r => !r.IsSuccessStatusCode)
                .CircuitBreakerAsync(
                    handledEventsAllowedBeforeBreaking: circuitBreakerPolicyConfig.HandledEventsAllowedBeforeBreaking,
                    TimeSpan.FromMilliseconds(circuitBreakerPolicyConfig.BreakDurationMS) //Amount of time to wait when breaking
                );
        }
    }
}
