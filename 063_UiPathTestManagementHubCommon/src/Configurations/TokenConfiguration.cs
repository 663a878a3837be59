/*
 * Holds token settings bound from JSON; PrivateKey has no default and stays null when absent,
 * while ExpirationTime falls back to 7 through the initializer or Populate.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations
{
    [Serializable]
    public class TokenConfiguration
    {
        [JsonProperty("PrivateKey")]
        public string PrivateKey { get; set; }

        [JsonProperty("ExpirationTime", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(7)]
        public int ExpirationTime { get; set; } = 7;
    }
}
