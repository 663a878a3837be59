namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// A SCIM list response: the groups that matched the filter.
    /// </summary>
    public partial class SCIMGroupFilteredResponse
    {
        [JsonProperty(PropertyName = "totalResults")]
        public int? TotalResults { get; set; }

        [JsonProperty(PropertyName = "Resources")]
        public IList<SCIMGroupDTO> Resources { get; set; }
    }
}
