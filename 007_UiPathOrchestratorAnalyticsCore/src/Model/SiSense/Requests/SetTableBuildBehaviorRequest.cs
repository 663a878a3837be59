/*
 * Builds the GraphQL mutation that sets one table's build behavior inside a cube and returns that
 * table's OID.
 */
using System.Collections.Generic;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Common;

namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Requests
{
    public class SetTableBuildBehaviorRequest
    {
        [Newtonsoft.Json.JsonProperty("query")]
        public const string Query =
            @"mutation setTableBuildBehavior($elasticubeOid: UUID!, $tableOid: UUID!, $buildBehavior: BuildBehaviorInput!) {
  table: setTableBuildBehavior(elasticubeOid: $elasticubeOid, tableOid: $tableOid, buildBehavior: $buildBehavior) {
    oid
    __typename
  }
}
";
        [Newtonsoft.Json.JsonProperty("operationName")]
        public const string OperationName = "setTableBuildBehavior";

        [Newtonsoft.Json.JsonProperty("variables")]
        private readonly Dictionary<string, object> _parameters;

        /// <summary>
        /// The three values go under the variable names the mutation declares, where all three are
        /// required; buildBehavior is written as a TableBuildBehavior, so a null accumulative
        /// config is left out.
        /// </summary>
        public SetTableBuildBehaviorRequest(string elasticubeOid, string tableOid, TableBuildBehavior buildBehavior)
        {
            _parameters = new Dictionary<string, object>
                {
                    ["elasticubeOid"] = elasticubeOid,
                    ["tableOid"] = tableOid,
                    ["buildBehavior"] = buildBehavior,
                };
        }
    }
}
