/*
 * One test execution built on BaseDto: the project and optional test set, the start, finish and
 * reporting times, the source, status and type, and run settings. The three enum fields use
 * StringEnumConverter with a bare JsonProperty, so they appear as names under the PascalCase keys
 * Source, Status and ExecutionType. Every other key is camelCase.
 */
using System;
using UiPath.TestManagementHub.Common.DTOs;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TestExecutionDto : BaseDto
    {
        [JsonProperty("projectId")]
        public Guid ProjectId { get; set; }

        /// <summary>
        /// Nullable, so an execution need not belong to a test set.
        /// </summary>
        [JsonProperty("testSetId")]
        public Guid? TestSetId { get; set; }

        [JsonProperty("testSetObjKey")]
        public string TestSetObjKey { get; set; }

        [JsonProperty("executionStart")]
        public DateTime? ExecutionStart { get; set; }

        [JsonProperty("executionFinished")]
        public DateTime? ExecutionFinished { get; set; }

        /// <summary>
        /// Nullable, and kept apart from the start and finish times.
        /// </summary>
        [JsonProperty("reportingDate")]
        public DateTime? ReportingDate { get; set; }

        [JsonProperty, JsonConverter(typeof(StringEnumConverter))]
        public Source Source { get; set; }

        [JsonProperty("sourceDetails")]
        public string SourceDetails { get; set; }

        /// <summary>
        /// A nullable bool, so JSON can leave coverage unset instead of false.
        /// </summary>
        [JsonProperty("enableCoverage")]
        public bool? EnableCoverage { get; set; }

        [JsonProperty, JsonConverter(typeof(StringEnumConverter))]
        public TestExecutionStatus Status { get; set; }

        [JsonProperty("hasTestsFromMultipleAutomationProjects")]
        public bool HasTestsFromMultipleAutomationProjects { get; set; }

        [JsonProperty, JsonConverter(typeof(StringEnumConverter))]
        public ExecutionType ExecutionType { get; set; }
        
        [JsonProperty("runId")]
        public int RunId { get; set; }

        [JsonProperty("enforceExecutionOrder")]
        public bool EnforceExecutionOrder { get; set; }
    }
}
