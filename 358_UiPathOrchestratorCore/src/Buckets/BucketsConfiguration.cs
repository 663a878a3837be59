using System;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.Core.Buckets
{
    /// <summary>
    /// Implements IOptions over itself so the instance can be registered and injected directly as
    /// options.
    /// </summary>
    public class BucketsConfiguration : IOptions<BucketsConfiguration>
    {
        public int MaxSASExpiryTimeMinutes { get; private set; }
        public int DefaultSASExpiryTimeMinutes { get; private set; }
        public BucketsConfiguration Value => this;

        /// <summary>
        /// Create a new BucketsConfiguration from the bucket settings of the settings provider.
        /// The default expiry time never exceeds the maximum expiry time.
        /// </summary>
        internal static BucketsConfiguration FromConfig(ISettingsProvider settingsProvider)
        {
            // Maximum defaults to one day, 1440 minutes. The default of 60 is clamped to it, so a
            // maximum of 30 gives a default of 30.
            var maxExp = settingsProvider.GetInt("Buckets.MaxSASExpiryTimeMinutes", (int)TimeSpan.FromDays(1).TotalMinutes);
            return new BucketsConfiguration()
            {
                MaxSASExpiryTimeMinutes = maxExp,
                DefaultSASExpiryTimeMinutes = Math.Min(settingsProvider.GetInt("Buckets.DefaultSASExpiryTimeMinutes", 60), maxExp),
            };
        }
    }
}
