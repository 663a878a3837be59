/*
 * Serializable SCIM user resource whose JsonProperty names match the camelCase SCIM attributes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.IdentityServer.Directory.SCIM.Commands
{
    public class SCIMUserDTO : SCIMObjectsBase
    {
        [JsonProperty(PropertyName = "schemas")]
        public List<string> Schemas { get; set; }

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "externalId")]
        public string ExternalId { get; set; }

        [JsonProperty(PropertyName = "meta")]
        public Meta Meta { get; set; }

        [JsonProperty(PropertyName = "userName")]
        public string UserName { get; set; }

        /// <summary>
        /// A property may share its type's name, so Name here is both the nested type and the
        /// member.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public Name Name { get; set; }

        [JsonProperty(PropertyName = "active")]
        public bool Active { get; set; }

        [JsonProperty(PropertyName = "emails")]
        public List<Email> Emails { get; set; }

		/// <summary>
		/// Meta and Name are created up front because the mapping helpers use nested initializers
		/// such as Meta = { Created = ... }; these set fields on the existing object and would
		/// throw on null. Emails is left null.
		/// </summary>
		public SCIMUserDTO()
		{
            Schemas = new List<string> { "urn:ietf:params:scim:schemas:core:2.0:User" };
            Meta = new Meta();
            Name = new Name();
        }
    }
}
