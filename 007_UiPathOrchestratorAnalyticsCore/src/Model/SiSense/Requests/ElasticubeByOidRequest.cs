/*
 * Builds the GraphQL request that loads one elasticube by its OID, with the query text, the
 * operation name and a variables dictionary mapped to the keys query, operationName and variables.
 */
using System.Collections.Generic;

namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Requests
{
    public class ElasticubeByOidRequest
    {
        /// <summary>
        /// Fetches the cube's fields through the ecData fragment: its datasets with their
        /// connection and table schema, including build behavior, columns, expressions and tuple
        /// transformations, plus the relations between dataset columns, with __typename asked for
        /// at each level.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("query")]
        public const string Query = @"query elasticubeByOid($cubeOid: UUID!) {
   elasticube: elasticubeByOid(oid: $cubeOid) {
     ...ecData
     __typename
   }
 }  fragment ecData on Elasticube {
   oid
   title
   server
   type
   relationType
   lastBuildTime
   lastPublishTime
   datasets {
     oid
     name
     lastUpdated
     type
     connection {
       id
       provider
       schema
       parameters
       protectedParameters
       globalTableConfigOptions
       autoRefresh
       refreshRate
       timeout
       resultLimit
       __typename
     }
     schema {
       tables {
         oid
         id
         name
         description
         type
         tags
         hidden
         lastUpdated
         configOptions
         buildBehavior {
           type
           accumulativeConfig {
             type
             column
             lastDays
             keepOnlyDays
             __typename
           }
           __typename
         }
         columns {
           oid
           id
           name
           description
           type
           size
           precision
           scale
           hidden
           indexed
           __typename
         }
         expression {
           oid
           lastUpdated
           expression
           __typename
         }
         tupleTransformations {
           type
           arguments
           __typename
         }
         __typename
       }
       __typename
     }
     __typename
   }
   relations {
     oid
     columns {
       dataset
       table
       column
       __typename
     }
     __typename
   }
   __typename
 } ";
        [Newtonsoft.Json.JsonProperty("operationName")]
        public const string OperationName = "elasticubeByOid";

        /// <summary>
        /// Private and read-only, and filled once by the constructor; the JsonProperty attribute
        /// still maps it to the variables key.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("variables")]
        private readonly Dictionary<string, object> _parameters;

        /// <summary>
        /// The cube OID goes under cubeOid, matching the $cubeOid variable that the query declares
        /// as a required UUID.
        /// </summary>
        public ElasticubeByOidRequest(string elasticubeOid)
        {
            _parameters = new Dictionary<string, object>
                {
                    ["cubeOid"] = elasticubeOid,
                };
        }
    }
}
