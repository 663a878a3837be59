/*
 * Options for starting a test set execution: batch key, selected test cases, trigger type, and two
 * flags for filtering and ordering.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TestSetExecutionOptionsDto
    {

        [JsonProperty("BatchExecutionKey")]
        public Guid BatchExecutionKey { get; set; }

        [JsonProperty("TestCases")]
        public IEnumerable<TestCaseInfoDto> TestCases { get; set; }

        /// <summary>
        /// Defaults to ExternalTool when the JSON omits it, because Newtonsoft.Json keeps the
        /// initializer value for absent fields.
        /// </summary>
        [JsonProperty("TriggerType")]
        public ExecutionTriggerType TriggerType { get; set; } = ExecutionTriggerType.ExternalTool;

        [JsonProperty("ExecuteOnlySpecifiedTestCases")]
        public bool ExecuteOnlySpecifiedTestCases { get; set; } = false;

        [JsonProperty("EnforceExecutionOrder")]
        public bool EnforceExecutionOrder { get; set; } = false;     
    }
}
