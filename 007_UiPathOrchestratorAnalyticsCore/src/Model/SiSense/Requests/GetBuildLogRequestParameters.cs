/*
 * Holds the elasticubeOid variable that fills the build-log query's required UUID.
 */
namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Requests
{
    public class GetBuildLogRequestParameters
    {
        [Newtonsoft.Json.JsonProperty("elasticubeOid")]
        public string ElasticubeOid { get; set; }
    }
}
