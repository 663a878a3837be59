namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Responses
{
    /// <summary>
    /// A data source of a server and its state (2: built and idle, 514: building).
    /// </summary>
    public class GetDataSourceResponse
    {
        [Newtonsoft.Json.JsonProperty("title")]
        public string Title { get; set; }

        [Newtonsoft.Json.JsonProperty("status")]
        public int Status { get; set; }
    }
}
