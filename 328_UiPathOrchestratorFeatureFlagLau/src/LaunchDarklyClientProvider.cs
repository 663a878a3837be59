/*
 * Builds one LaunchDarkly SDK client inside the constructor from application settings: SDK key,
 * start wait time, attempt count, delay between attempts, offline mode and private attributes.
 * Initialize creates clients in a loop until one reports initialized, disposing each failed one.
 * When the attempts run out it throws LaunchDarklyClientNotInitializedException. Because the whole
 * loop runs in the constructor, resolving this provider can stall startup.
 */
using System;
using System.Threading;
using LaunchDarkly.Client;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.FeatureFlag.LaunchDarkly
{
    public class LaunchDarklyClientProvider : ILaunchDarklyClientProvider
    {
        private const string SdkKeySecretIdentifier = "LaunchDarkly.SdkKey";
        private const string MaxStartWaitTimeInSecondsAppSettingsKey = "LaunchDarkly.MaxStartWaitTimeInSeconds";
        private const string MaxInitializationRetriesAppSettingsKey = "LaunchDarkly.MaxInitializationRetries";
        private const string MaxInitializationDelayInSecondsBetweenRetriesAppSettingsKey = "LaunchDarkly.MaxInitializationDelayInSecondsBetweenRetries";
        private const string OfflineInitializationAppSettingsKey = "LaunchDarkly.OfflineInitialization";
        private const string AllAttributesPrivateAppSettingsKey = "LaunchDarkly.AllAttributesPrivate";

        private const int DefaultMaxStartWaitTimeInSeconds = 60;
        private const int DefaultMaxInitializationRetries = 5;
        private const int DefaultMaxInitializationDelayInSecondsBetweenRetries = 5;

        public LaunchDarklyClientProvider(ISettingsProvider settingsProvider)
        {
            Client = Initialize(settingsProvider);
        }

        public LdClient Client { get; }

        private static LdClient Initialize(ISettingsProvider settingsProvider)
        {
            var sdkKey = settingsProvider.Get<string>(SdkKeySecretIdentifier, null);
            var maxStartWaitTimeInSeconds = settingsProvider.GetInt(MaxStartWaitTimeInSecondsAppSettingsKey, DefaultMaxStartWaitTimeInSeconds);
            var maxInitializationRetries = settingsProvider.GetInt(MaxInitializationRetriesAppSettingsKey, DefaultMaxInitializationRetries);
            var maxInitializationDelayInSecondsBetweenRetries = settingsProvider.GetInt(MaxInitializationDelayInSecondsBetweenRetriesAppSettingsKey, DefaultMaxInitializationDelayInSecondsBetweenRetries);
            var offlineInitialization = settingsProvider.GetBool(OfflineInitializationAppSettingsKey, false);
            var allAttributesPrivate = settingsProvider.GetBool(AllAttributesPrivateAppSettingsKey, false);

            var configuration = global::LaunchDarkly.Client.Configuration.Default(sdkKey)
                .WithStartWaitTime(TimeSpan.FromSeconds(maxStartWaitTimeInSeconds))
                .WithOffline(offlineInitialization)
                .WithAllAttributesPrivate(allAttributesPrivate);

            // With defaults, up to 5 clients are created, each waiting up to 60 seconds to start,
            // with 5-second pauses between them, so the constructor can block for about 5×60+4×5 =
            // 320 seconds. A count of 0 or less skips the loop and throws at once without creating
            // any client.
            for (var i = 0; i < maxInitializationRetries; i++)
            {
                // Wait before retry.
                if (i != 0)
                {
                    // No pause before the first attempt; a negative delay setting is clamped to
                    // zero, so it means no wait.
                    Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0, maxInitializationDelayInSecondsBetweenRetries)));
                }

                // Create the client and check if it is fully initialized.
                var client = new LdClient(configuration);
                // Offline mode returns the first client without consulting Initialized, so no
                // retries or delays happen.
                if (offlineInitialization || client.Initialized())
                {
                    return client;
                }

                // A client that failed to initialize is disposed before the next attempt, so its
                // resources are released.
                client.Dispose();
            }

            throw new LaunchDarklyClientNotInitializedException($"Unable to initialize the sdk after {maxInitializationRetries} retries");
        }
    }
}
