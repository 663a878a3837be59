/*
 * Extends BaseTestSetDto with a test set's key, timestamps, coverage flag and test cases, keeping
 * the inherited PascalCase JSON names.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class OrchestratorTestSetDto : BaseTestSetDto
    {
        [JsonProperty("Key")]
        public Guid Key { get; set; }
        [JsonProperty("CreationTime")]
        public DateTime CreationTime { get; set; }
        [JsonProperty("LastModificationTime")]
        public DateTime? LastModificationTime { get; set; }
        [JsonProperty("EnableCoverage")]
        public bool EnableCoverage { get; set; }
        /// <summary>
        /// Has no JsonProperty attribute, so Newtonsoft.Json matches it by the property name
        /// TestCases.
        /// </summary>
        public IEnumerable<TestCaseOrchestratorDto> TestCases { get; set; }
    }
}
