/*
 * Shapes a SCIM ListResponse of users for Newtonsoft.Json, whose JsonProperty attributes fix the
 * camel-case wire names. The constructor sets the ListResponse schema URN, an empty Resources list
 * and zero counts, so a response nobody fills in still serializes as an empty list with no null
 * members.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.IdentityServer.Directory.SCIM.Commands;

namespace UiPath.IdentityServer.Web.Application.Commands.SCIM
{
    public class SCIMUserFilteredResponse
    {
        [JsonProperty(PropertyName = "schemas")]
        public List<string> Schemas { get; set; }
        [JsonProperty(PropertyName = "totalResults")]
        public int TotalResults { get; set; }
        [JsonProperty(PropertyName = "resources")]
        public List<SCIMUserDTO> Resources { get; set; }
        [JsonProperty(PropertyName = "startIndex")]
        public int StartIndex { get; set; }
        [JsonProperty(PropertyName = "itemsPerPage")]
        public int ItemsPerPage { get; set; }

        public SCIMUserFilteredResponse()
        {
            Schemas = new List<string> { "urn:ietf:params:scim:api:messages:2.0:ListResponse" };
            Resources = new List<SCIMUserDTO>();
            TotalResults = 0;
            StartIndex = 0;
            ItemsPerPage = 0;
        }
    }
}
