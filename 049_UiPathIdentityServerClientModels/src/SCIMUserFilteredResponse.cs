namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// A SCIM list response: the users that matched the filter.
    /// </summary>
    public partial class SCIMUserFilteredResponse
    {
        [JsonProperty(PropertyName = "totalResults")]
        public int? TotalResults { get; set; }

        [JsonProperty(PropertyName = "Resources")]
        public IList<SCIMUserDTO> Resources { get; set; }
    }
}
