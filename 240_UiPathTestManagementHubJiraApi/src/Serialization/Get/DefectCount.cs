/*
 * Reads only the total match count from a search response.
 */
namespace UiPath.TestManagementHub.JiraApi.Serialization.Get
{
    using Newtonsoft.Json;

    public class DefectCount
    {
        [JsonProperty("total")]
        public int Total { get; set; }
    }
}
