using System;

namespace UiPath.Orchestrator.Core.Settings
{
    /// <summary>
    /// How the core reaches a credentials proxy: whether it must be HTTPS, and the issuer, audience
    /// and lifetime of the tokens it signs for it.
    /// </summary>
    public class CredentialsProxyOptions
    {
        public bool EnforceHttps { get; set; } = true;

        public string Issuer { get; set; }

        public string Audience { get; set; }

        public TimeSpan ValidTime { get; set; } = TimeSpan.FromMinutes(5);
    }
}
