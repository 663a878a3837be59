/*
 * Records a result change for one test case log within a project and tenant, with the reason, the
 * time and who made it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TestCaseLogResultOverrideDto
	{
        /// <summary>
        /// A bare attribute, so the key is Id.
        /// </summary>
        [JsonProperty]
        public Guid Id { get; set; }
        
        [JsonProperty("testCaseLogId")]
        public Guid TestCaseLogId { get; set; }

        /// <summary>
        /// Written as the enum name through StringEnumConverter.
        /// </summary>
        [JsonProperty("currentResult"), JsonConverter(typeof(StringEnumConverter))]
        public Result CurrentResult { get; set; }

        [JsonProperty("projectId")]
        public Guid ProjectId { get; set; }

        [JsonProperty("tenantId")]
        public Guid TenantId { get; set; }

        [JsonProperty("reason")]
        public string Reason { get; set; }
        
        [JsonProperty("updated")]
        public DateTime Updated { get; set; }

        /// <summary>
        /// Nullable, so a record can be stored without a user id.
        /// </summary>
        [JsonProperty("updatedBy")]
        public Guid? UpdatedBy { get; set; }
    }
}
