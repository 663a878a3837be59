/*
 * Reads licensing options from the settings provider into an object that is also its own IOptions
 * wrapper, so it can be given to code expecting IOptions<LicensingSettings>.
 */
using Microsoft.Extensions.Options;
using System;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.Core.Settings
{
    public class LicensingSettings : IOptions<LicensingSettings>
    {
        public Uri ServiceUrl { get; protected set; }

        public bool LegacyMode { get; protected set; }

        public string Certificate { get; protected set; }

        public TimeSpan ReleaseWindow { get; protected set; }

        /// <summary>
        /// Returns this same instance.
        /// </summary>
        LicensingSettings IOptions<LicensingSettings>.Value => this;

        public static LicensingSettings FromConfig(ISettingsProvider settingsProvider)
        {
            // The second arguments are the defaults handed to the provider. ReleaseWindow is
            // always 30 seconds and is not read from settings. A malformed ServiceURL makes the
            // Uri constructor throw.
            return new LicensingSettings
            {
                ServiceUrl = new Uri(settingsProvider.Get("License.ServiceURL", "https://activate-stg.vendor.example")),
                LegacyMode = settingsProvider.GetBool("License.LegacyMode", false),
                Certificate = settingsProvider.Get("License.Certificate", "license-staging.cer"),
                ReleaseWindow = TimeSpan.FromSeconds(30d)
            };
        }
    }
}
