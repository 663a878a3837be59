/*
 * Request body for creating a Test Manager test case. Newtonsoft.Json serializes it with the
 * snake_case keys given on each property. TestManagerApiClient.CreateTestCase fills it and gives
 * each call a new GUID correlation id.
 */
namespace UiPath.Studio.TMHApi.V1.DataContracts
{
    using Newtonsoft.Json;

    [System.Obsolete("Will be removed in 21.4.")]
    internal class CreateTestcaseRequest
    {
        [JsonProperty("project_id")]
        public string ProjectId { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
		/// Unique identifier of this call.
		/// </summary>
		[JsonProperty("correlation_id")]
        public string CorrelationId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("automation_id")]
        public string AutomationId { get; set; }
    }
}
