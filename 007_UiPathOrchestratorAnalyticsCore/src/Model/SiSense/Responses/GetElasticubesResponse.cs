namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Responses
{
    /// <summary>
    /// A cube of the reporting server: its id, title and the server that builds it.
    /// </summary>
    public class GetElasticubesResponse
    {
        [Newtonsoft.Json.JsonProperty("oid")]
        public string Oid { get; set; }

        [Newtonsoft.Json.JsonProperty("title")]
        public string Title { get; set; }

        [Newtonsoft.Json.JsonProperty("server")]
        public string Server { get; set; }
    }
}
