/*
 * Pagination metadata deserialized from the server. The snake_case keys are mapped explicitly; the
 * other properties rely on Newtonsoft's case-insensitive name matching. Mappings reads only Page
 * and Total.
 */
namespace UiPath.Studio.TMHApi.V1.DataContracts
{
    using Newtonsoft.Json;

    [System.Obsolete("Will be removed in 21.4.")]
    internal class Paging
    {
        public int Total { get; set; }

        public int Page { get; set; }

        public int Pages { get; set; }

        [JsonProperty("page_size")]
        public int PageSize { get; set; }

        public int Returned { get; set; }

        [JsonProperty("previous_page")]
        public bool PreviousPage { get; set; }

        [JsonProperty("next_page")]
        public bool NextPage { get; set; }
    }
}
