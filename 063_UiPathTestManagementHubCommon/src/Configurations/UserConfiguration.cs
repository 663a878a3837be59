/*
 * Holds the initial admin username setting, which defaults to "admin" both on construction and
 * when the JSON key is missing.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations
{
    [Serializable]
    public class UserConfiguration
    {
        private const string InitialAdminUsernameDefaultValue = "admin";

        /// <summary>
        /// Uses case-sensitive equality: null or "admin" count as default, while "Admin" returns
        /// false.
        /// </summary>
        public bool IsEmptyOrDefault()
        {
            return InitialAdminUsername == null || InitialAdminUsername == InitialAdminUsernameDefaultValue;
        }
        
        
        [JsonProperty("InitialAdminUsername", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(InitialAdminUsernameDefaultValue)]
        public string InitialAdminUsername { get; set; } = InitialAdminUsernameDefaultValue;
    }
}
