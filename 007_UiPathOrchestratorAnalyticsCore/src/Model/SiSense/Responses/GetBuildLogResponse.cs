namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Responses
{
    /// <summary>
    /// An entry of a cube's recent build log (the fields that GetBuildLogRequest's query asks for).
    /// </summary>
    public class GetBuildLogResponse
    {
        [Newtonsoft.Json.JsonProperty("timestamp")]
        public string Timestamp { get; set; }

        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }

        [Newtonsoft.Json.JsonProperty("typeValue")]
        public BuildLogTypeValue TypeValue { get; set; }
    }

    /// <summary>
    /// The details of a build's start or end entry.
    /// </summary>
    public class BuildLogTypeValue
    {
        [Newtonsoft.Json.JsonProperty("physicalSize")]
        public double? PhysicalSize { get; set; }
    }
}
