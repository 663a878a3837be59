/*
 * Carries a scope's name, display text, three nullable flags and a list of user-claim names as a
 * model mapped to JSON by Json.NET. Because the flags are nullable, an unset flag stays null
 * rather than false. Every constructor argument is optional, so any mix of fields can be filled.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.IdentityServer.Client.Models
{
    public class Scope
    {
        public Scope()
        {
        }
        /// <summary>
        /// Stores the userClaims list reference as passed. Leaving it out gives a null UserClaims,
        /// not an empty list.
        /// </summary>
        public Scope(string name = default, string displayName = default, string description = default, bool? required = default, bool? emphasize = default, bool? showInDiscoveryDocument = default, IList<string> userClaims = default)
        {
            Name = name;
            DisplayName = displayName;
            Description = description;
            Required = required;
            Emphasize = emphasize;
            ShowInDiscoveryDocument = showInDiscoveryDocument;
            UserClaims = userClaims;
        }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "required")]
        public bool? Required { get; set; }

        [JsonProperty(PropertyName = "emphasize")]
        public bool? Emphasize { get; set; }

        [JsonProperty(PropertyName = "showInDiscoveryDocument")]
        public bool? ShowInDiscoveryDocument { get; set; }

        /// <summary>
        /// Null unless set by the constructor or read from the "userClaims" JSON key.
        /// </summary>
        [JsonProperty(PropertyName = "userClaims")]
        public IList<string> UserClaims { get; set; }
    }
}
