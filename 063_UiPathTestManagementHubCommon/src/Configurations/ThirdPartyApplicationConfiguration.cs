/*
 * Carries the settings of one external application, bound by name from JSON; no property has a
 * default, so an absent key leaves a null string or a zero Duration.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations
{
    public class ThirdPartyApplicationConfiguration
    {
        [JsonProperty("ApplicationName")]
        public string ApplicationName { get; set; }

        [JsonProperty("ApplicationId")]
        public Guid ApplicationId { get; set; }

        [JsonProperty("Key")]
        public string Key { get; set; }

        [JsonProperty("Issuer")]
        public string Issuer { get; set; }

        [JsonProperty("Duration")]
        public int Duration { get; set; }
    }
}
