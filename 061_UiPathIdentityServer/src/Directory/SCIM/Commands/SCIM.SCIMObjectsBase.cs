/*
 * Holds the nested Meta, Name and Email types that the SCIM DTOs share; derived classes refer to
 * them by their short names, and the JsonProperty attributes give them camelCase wire names.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.IdentityServer.Directory.SCIM.Commands
{
    public class SCIMObjectsBase
    {
        public class Meta
        {
            [JsonProperty(PropertyName = "resourceType")]
            public string ResourceType { get; set; }

            /// <summary>
            /// Timestamps are kept as text; the mapping helpers fill them with ToString on the
            /// entity's times, without an explicit format.
            /// </summary>
            [JsonProperty(PropertyName = "created")]
            public string Created { get; set; }

            [JsonProperty(PropertyName = "lastModified")]
            public string LastModified { get; set; }
        }

        public class Name
        {
            [JsonProperty(PropertyName = "formatted")]
            public string Formatted { get; set; }

            [JsonProperty(PropertyName = "familyName")]
            public string FamilyName { get; set; }

            [JsonProperty(PropertyName = "givenName")]
            public string GivenName { get; set; }
        }

        public class Email
        {
            [JsonProperty(PropertyName = "value")]
            public string Value { get; set; }

            [JsonProperty(PropertyName = "type")]
            public string Type { get; set; }

            /// <summary>
            /// Defaults to false when the payload leaves it out.
            /// </summary>
            [JsonProperty(PropertyName = "primary")]
            public bool Primary { get; set; }
        }
    }
}
