/*
 * Builds the GraphQL request for a cube's recent build logs; the caller sets Parameters, which
 * become the variables object.
 */
namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Requests
{
    public class GetBuildLogRequest
    {
        /// <summary>
        /// Only elasticubeOid comes from the parameters type; $fromSequenceNumber is declared as a
        /// nullable Int and is never set by that type.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("query")]
        public const string Query =
            @"query ($elasticubeOid: UUID!, $fromSequenceNumber: Int) {
            getRecentBuildLogs(elasticubeOid: $elasticubeOid, fromSequenceNumber: $fromSequenceNumber) {
                timestamp
                type
                serverName
                cubeId
                buildSeq
                typeValue {
                    ... on BuildLogStartEndTypeValue {
                        trackingItemEventId
                        title
                        description
                        additionalInfo
                        physicalSize
                        __typename
                    }
                    __typename
                }
            }
        }";

        /// <summary>
        /// Null because the query is anonymous.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("operationName")]
        public const string OperationName = null;

        [Newtonsoft.Json.JsonProperty("variables")]
        public GetBuildLogRequestParameters Parameters { get; set; }
    }
}
