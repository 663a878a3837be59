using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// An identity resource definition; every flag is nullable, so an unset flag is sent as null
    /// instead of false.
    /// </summary>
    public class IdentityResource
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IdentityResource"/> class.
        /// </summary>
        public IdentityResource()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentityResource"/> class.
        /// </summary>
        public IdentityResource(bool? required = default(bool?), bool? emphasize = default(bool?), bool? enabled = default(bool?), string name = default(string), string displayName = default(string), string description = default(string), bool? showInDiscoveryDocument = default(bool?), IList<string> userClaims = default(IList<string>), IDictionary<string, string> properties = default(IDictionary<string, string>))
        {
            // Required, Emphasize and Enabled are three-state; null means the flag was not given.
            Required = required;
            Emphasize = emphasize;
            Enabled = enabled;
            Name = name;
            DisplayName = displayName;
            Description = description;
            // ShowInDiscoveryDocument set to null leaves the choice to whatever reads this object,
            // not to this type.
            ShowInDiscoveryDocument = showInDiscoveryDocument;
            // The claims list and the properties dictionary are stored as given, not copied; a
            // null value means nothing was sent.
            UserClaims = userClaims;
            // Properties map string keys to string values; duplicate keys are ruled out by the
            // dictionary itself.
            Properties = properties;
        }

        /// <summary>
        /// Gets or sets flag indicating whether the resource is required or not.
        /// </summary>
        [JsonProperty(PropertyName = "required")]
        public bool? Required { get; set; }

        /// <summary>
        /// Gets or sets flag indicating whether the resource is emphasized or not.
        /// </summary>
        [JsonProperty(PropertyName = "emphasize")]
        public bool? Emphasize { get; set; }

        /// <summary>
        /// Gets or sets flag indicating whether the resource is enabled or not.
        /// </summary>
        [JsonProperty(PropertyName = "enabled")]
        public bool? Enabled { get; set; }

        /// <summary>
        /// Gets or sets name of the identity resource.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets display name of the identity resource.
        /// </summary>
        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets description of the identity resource.
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets flag indicating whether to show this resource in the discovery document or not.
        /// </summary>
        [JsonProperty(PropertyName = "showInDiscoveryDocument")]
        public bool? ShowInDiscoveryDocument { get; set; }

        /// <summary>
        /// Gets or sets user claims of the identity resource.
        /// </summary>
        [JsonProperty(PropertyName = "userClaims")]
        public IList<string> UserClaims { get; set; }

        /// <summary>
        /// Gets or sets identity resource properties.
        /// </summary>
        [JsonProperty(PropertyName = "properties")]
        public IDictionary<string, string> Properties { get; set; }
    }
}
