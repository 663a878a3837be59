using System.Collections.Generic;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Common;

namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Requests
{
    /// <summary>
    /// Request body that adds a dataset, with its connection and tables, to a cube.
    /// </summary>
    public class AddDatasetToElasticubeRequest
    {
        [Newtonsoft.Json.JsonProperty("variables")]
        public AddDatasetToElasticubeRequestParameters Parameters { get; set; }
    }

    /// <summary>
    /// The cube, the new dataset's connection, tables, suggested oid and name.
    /// </summary>
    public class AddDatasetToElasticubeRequestParameters
    {
        [Newtonsoft.Json.JsonProperty("elasticubeOid")]
        public string ElasticubeOid { get; set; }

        [Newtonsoft.Json.JsonProperty("connection")]
        public DatasetConnection Connection { get; set; }

        [Newtonsoft.Json.JsonProperty("tables")]
        public List<DatasetTable> Tables { get; set; }

        [Newtonsoft.Json.JsonProperty("suggestedOid")]
        public string SuggestedOid { get; set; }

        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }
    }
}
