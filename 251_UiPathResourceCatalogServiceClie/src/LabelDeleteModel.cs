/*
 * Holds a list of nullable GUIDs and an optional TagType, which Newtonsoft.Json maps to the JSON
 * keys "identifiers" and "type".
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace UiPath.ResourceCatalogService.Client.Models
{
    public class LabelDeleteModel
    {
        /// <summary>
        /// Lets Newtonsoft.Json create an empty instance and then fill the properties.
        /// </summary>
        public LabelDeleteModel() { }
        /// <summary>
        /// Both arguments default to null, and the list is stored as given rather than copied.
        /// </summary>
        public LabelDeleteModel(System.Collections.Generic.IList<System.Nullable<System.Guid>> identifiers = default(System.Collections.Generic.IList<System.Nullable<System.Guid>>), TagType? type = default(TagType?))
        {
            this.Identifiers = identifiers;
            this.Type = type;
        }

        /// <summary>
        /// Gets or sets the identifiers to delete
        /// </summary>
        [JsonProperty(PropertyName = "identifiers")]
        public System.Collections.Generic.IList<System.Nullable<System.Guid>> Identifiers {get; set; }

        /// <summary>
        /// Gets or sets the tag type
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public TagType? Type {get; set; }
    }
}
