/*
 * One OData page: the items from "value" and the total match count from "@odata.count".
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class ODataPageDto<T>
    {
        [JsonProperty("@odata.count")]
        public int TotalCount { get; set; }

        [JsonProperty("value")]
        public IEnumerable<T> Data { get; set; }
    }
}
