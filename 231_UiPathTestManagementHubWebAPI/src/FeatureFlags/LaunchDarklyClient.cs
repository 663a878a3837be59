/*
 * Builds one LaunchDarkly server SDK client when the wrapper is constructed, and GetClient returns
 * that same instance on every call. Create sets up event sending with the configured
 * attribute-privacy setting. It then tries up to five times to get an initialized client,
 * disposing each one that did not initialize. Construction therefore blocks, and if no attempt
 * succeeds the constructor throws and no wrapper is created.
 */
using System;
using System.Threading;
using TH = LaunchDarkly.Sdk.Server;
using LaunchDarkly.Sdk.Server.Interfaces;
using LaunchDarkly.Sdk.Server;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.WebAPI.FeatureFlags
{
    public sealed class LaunchDarklyClient : ILaunchDarklyClient
    {
        private const int RetryAttempts = 5;
        private const int RetryTimeoutInMilliseconds = 5;

        private readonly LdClient _client;

        public LaunchDarklyClient(IOptions<LaunchDarklyConfiguration> configuration)
        {
            _client = Create(configuration.Value);
        }

        public ILdClient GetClient() => _client;

        private static LdClient Create(LaunchDarklyConfiguration config)
        {
            var sdkKey = config.SdkKey;
            var allAttributesPrivate = config.AllAttributesPrivate;

            var configuration = TH.Configuration
                .Builder(sdkKey)
                .StartWaitTime(TimeSpan.FromSeconds(60)) // After this amount of time has passed, the constructor will return even if it's not done initializing
                .Events(TH.Components
                    .SendEvents()
                    .AllAttributesPrivate(allAttributesPrivate))
                .Build();

            // Each attempt can wait up to the 60-second start time, so a complete failure takes
            // about 5 × 60 = 300 seconds plus the short sleeps between attempts.
            for (int i = 0; i < RetryAttempts; i++)
            {
                if (i != 0)
                {
                    // Sleep a bit before trying again
                    Thread.Sleep(RetryTimeoutInMilliseconds);
                }

                var client = new LdClient(configuration);
                // A client that failed to initialize is disposed rather than reused, and the next
                // attempt builds a fresh one from the same configuration.
                if (client.Initialized)
                {
                    return client;
                }

                client.Dispose();
            }

            throw new Exception($"Unable to initialize the sdk after {RetryAttempts} retries");
        }
    }
}
