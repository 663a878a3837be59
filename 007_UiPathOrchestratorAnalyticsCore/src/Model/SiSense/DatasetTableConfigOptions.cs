namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense
{
    /// <summary>
    /// A cube table's options: the query that imports its rows.
    /// </summary>
    public class DatasetTableConfigOptions
    {
        [Newtonsoft.Json.JsonProperty("importQuery")]
        public string ImportQuery { get; set; }
    }
}
