/*
 * Registers typed or named HttpClients with a caller-supplied delegating handler, followed by
 * retry and circuit breaker policies built from one HttpResiliencySetting. Handlers added first
 * sit outermost, so THandler runs once around all the retries, and each retry passes through the
 * breaker.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;
using Polly;
using UiPath.Core.Resiliency.Definition;

namespace UiPath.Core.Resiliency.http
{
    [ExcludeFromCodeCoverage]
    public static class HttpClientExtension
    {
        public static IServiceCollection AddHttpClient<TClient, [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicConstructors)] TImplementation, THandler>(this IServiceCollection services, HttpResiliencySetting httpResiliencySetting)
            where TClient : class
            where TImplementation : class, TClient
            where THandler : DelegatingHandler
        {
            // THandler must itself be registered in the container, because AddHttpMessageHandler
            // resolves it from there. The policy lambdas ignore the builder they receive and
            // return complete policies instead.
            services
                .AddHttpClient<TClient, TImplementation>()
                .AddHttpMessageHandler<THandler>()
                .AddTransientHttpErrorPolicy(policy => RetryPolicyExtension.GetBasicHttpPolicy(httpResiliencySetting))
                .AddTransientHttpErrorPolicy(policy => CircuitBreakerPolicyExtension.GetBasicHttpPolicy(httpResiliencySetting));
            return services;
        }

        public static IServiceCollection AddNamedHttpClient<THandler>(this IServiceCollection services, string name, System.Action<HttpClient>? configureClient, HttpResiliencySetting httpResiliencySetting) where THandler : DelegatingHandler
        {
            services
                .AddHttpClient(name, configureClient ?? (_ => { }))
                .AddHttpMessageHandler<THandler>()
                .AddTransientHttpErrorPolicy(policy => RetryPolicyExtension.GetBasicHttpPolicy(httpResiliencySetting))
                .AddTransientHttpErrorPolicy(policy => CircuitBreakerPolicyExtension.GetBasicHttpPolicy(httpResiliencySetting));
            return services;
        }
    }
}
