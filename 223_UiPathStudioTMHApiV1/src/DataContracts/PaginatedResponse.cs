/*
 * Page envelope holding the items under "data" plus Paging metadata, from which Mappings copies
 * Page and Total.
 */
namespace UiPath.Studio.TMHApi.V1.DataContracts
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    [System.Obsolete("Will be removed in 21.4.")]
    internal class PaginatedResponse<T>
    {
        [JsonProperty("data")]
        public List<T> Data { get; set; }

        public Paging Paging { get; set; }
    }
}
