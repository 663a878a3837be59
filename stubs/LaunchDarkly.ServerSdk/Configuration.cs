// Stand-in for the feature-flag service's server SDK (not served here): the client configuration
// that part 328 builds.
using System;

namespace LaunchDarkly.Client
{
    public sealed class Configuration
    {
        private Configuration(string sdkKey)
        {
            SdkKey = sdkKey;
        }

        public string SdkKey { get; }

        /// <summary>
        /// How long the client's constructor may wait for the first flag data.
        /// </summary>
        public TimeSpan StartWaitTime { get; private set; } = TimeSpan.FromSeconds(10);

        /// <summary>
        /// An offline client never connects; every flag gets the caller's default.
        /// </summary>
        public bool Offline { get; private set; }

        /// <summary>
        /// No user attribute but the key is sent with analytics events.
        /// </summary>
        public bool AllAttributesPrivate { get; private set; }

        public static Configuration Default(string sdkKey) => new Configuration(sdkKey);

        public Configuration WithStartWaitTime(TimeSpan startWaitTime)
        {
            StartWaitTime = startWaitTime;
            return this;
        }

        public Configuration WithOffline(bool offline)
        {
            Offline = offline;
            return this;
        }

        public Configuration WithAllAttributesPrivate(bool allAttributesPrivate)
        {
            AllAttributesPrivate = allAttributesPrivate;
            return this;
        }
    }
}
