/*
 * Provides convenience overloads and the dependency-injection wiring for robot service telemetry,
 * along with the private client that does the work. The overloads only reshape arguments and
 * forward them to the interface methods with a default parent context. The private client stamps
 * every activity and event with an identity it builds on each call from the shared identity
 * provider and an optional cloud-user-id factory. WithIdentityCloudUserId derives a new client
 * that shares the provider but carries its own factory, so the registered client stays unchanged.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Diagnostics;
using UiPath.Models;
using UiPath.OpenTelemetry;
using UiPath.Robot.Core;
using UiPath.Robot.Core.Common;
using UiPath.Robot.Core.Identity;
using UiPath.Robot.Core.Telemetry;

namespace UiPath.Service.Core.Telemetry
{
    public static class RobotTelemetryClientExtensions
    {
        public static void TrackEvent(this IRobotTelemetryClient telemetryClient, string eventName, params object[] payloads)
        {
            telemetryClient.TrackEvent(eventName, payloads, default);
        }
        public static void TrackEvent(this IRobotTelemetryClient telemetryClient, string eventName, object telemetryData, ActivityContext parentContext = default)
        {
            telemetryClient.TrackEvent(eventName, new[] { telemetryData}, parentContext);
        }
        public static Activity StartOperation(this IRobotTelemetryClient telemetryClient, string operationName, params object[] payloads)
        {
            return telemetryClient.StartOperation(operationName, payloads, default);
        }

        /// <summary>
        /// The robot and its cloud user id are looked up from the session only when the factory
        /// runs, on each StartOperation or TrackEvent of the returned client, not when this method
        /// is called.
        /// </summary>
        public static IRobotTelemetryClient WithUserSessionIdentityCloudUserId(this IRobotTelemetryClient telemetryClient, IUserSession session) =>
            telemetryClient.WithIdentityCloudUserId(()=> RobotTelemetryHelpers.GetCloudUserId(RobotTelemetryHelpers.GetRobot(session)));

        public static IRobotTelemetryClient WithIdentityCloudUserId(this IRobotTelemetryClient telemetryClient, Func<string> cloudUserIdFactory)
        {
            // Any other implementation is returned as is, so the cloud user id is not applied to
            // it.
            if (telemetryClient is not RobotTelemetryClient original)
            {
                return telemetryClient;
            }
            
            return new RobotTelemetryClient(original.IdentityProvider, null)
            {
                CloudUserIdFactory = cloudUserIdFactory
            };
        }

        public static IServiceCollection AddRobotTelemetry(this IServiceCollection services)
        {
            // TelemetryIdentityProvider is registered once, and ITelemetryIdentityProvider
            // resolves to that same instance, so consumers of the concrete type and of the
            // interface share one provider.
            return services
                .AddSingleton<TelemetryIdentityProvider>()
                .AddSingleton<ITelemetryIdentityProvider>(s => s.GetRequiredService<TelemetryIdentityProvider>())
                .AddSingleton(_ => RobotServiceTelemetry.Instance())
                .AddHostedSingleton<RobotTelemetryHosting>()
                .AddSingleton<IRobotTelemetryClient, RobotTelemetryClient>();
        }
        
        private sealed class RobotTelemetryClient : IRobotTelemetryClient
        {
            public TelemetryIdentityProvider IdentityProvider { get; }
            public Func<string> CloudUserIdFactory { get; init; }
            public RobotTelemetryClient(TelemetryIdentityProvider identityProvider, RobotTelemetryHosting robotTelemetryHosting)
            {
                IdentityProvider = identityProvider;
            }
        
            private TelemetryIdentity GetIdentity()
            {
                // A null factory yields a null cloud user id; the factory runs again for every
                // identity, so its result can change between calls.
                var cloudUserId = CloudUserIdFactory?.Invoke();
                return IdentityProvider.CreateIdentity(cloudUserId);
            }

            Activity IRobotTelemetryClient.StartOperation(string operationName, object[] payloads, ActivityContext parentContext)
            {
                const ActivityKind kind = ActivityKind.Server;
                var activity = RobotServiceTelemetry.RobotActivitySource.CreateActivity(operationName, kind, parentContext, idFormat: ActivityIdFormat.Unknown);
                activity.SetIdentityPayload(GetIdentity());
                activity.AddLazyPayloads(payloads);
                activity.Start();
                activity.SetStatus(ActivityStatusCode.Error, null); //Set activity status code to error in case the code terminates unexpectedly. Status code is set  on successful response.
                return activity;
            }

            void IRobotTelemetryClient.TrackEvent(string eventName, object[] payloads, ActivityContext parentContext)
            {
                // Payloads become a tag collection here, which then receives the identity before
                // the event is emitted.
                var tags = payloads.PayloadsToTags();
                tags.SetIdentityPayload(GetIdentity());
                RobotServiceTelemetry.RobotActivitySource.TrackCustomEvent(eventName, parentContext, tags);
            }
        }
    }
}
