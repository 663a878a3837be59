/*
 * Stored test case execution, serialized with PascalCase names, whose HasChanged method decides
 * whether an Orchestrator copy differs from it. Only version number, start and end times, status
 * and info are compared. Changes to other fields such as DataVariationIdentifier or ExecutionOrder
 * do not count.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TestCaseExecutionDto
    {
        [JsonProperty("Id")]
        public Guid Id { get; set; }
        [JsonProperty("JobKey")]
        public Guid JobKey { get; set; }
        [JsonProperty("TestCaseExecutionId")]
        public long TestCaseExecutionId { get; set; }
        [JsonProperty("TestSetExecutionId")]
        public Guid TestSetExecutionId { get; set; }
        [JsonProperty("UniqueId")]
        public Guid UniqueId { get; set; }
        [JsonProperty("AppVersion")]
        public string AppVersion { get; set; }
        [JsonProperty("VersionNumber")]
        public string VersionNumber { get; set; }
        [JsonProperty("StartTime")]
        public DateTime? StartTime { get; set; }
        [JsonProperty("EndTime")]
        public DateTime? EndTime { get; set; }
        [JsonProperty("Status")]
        public TestExecutionStatus Status { get; set; }
        [JsonProperty("DataVariationIdentifier")]
        public string DataVariationIdentifier { get; set; }
        [JsonProperty("Info")]
        public string Info { get; set; }
        /// <summary>
        /// Nullable, so it can be true, false or absent.
        /// </summary>
        [JsonProperty("SynchronizationComplete")]
        public bool? SynchronizationComplete { get; set; }
        [JsonProperty("ExecutionOrder")]
        public int ExecutionOrder { get; set; }
        /// <summary>
        /// Excluded from JSON by JsonIgnore.
        /// </summary>
        [JsonIgnore]
        public byte[] Version { get; set; }

        /// <summary>
        /// Returns true when any of the five compared fields differs. String comparisons are
        /// ordinal and case-sensitive, and two null times count as equal, while null against a
        /// value counts as a change. Throws if testCaseExecution is null.
        /// </summary>
        public bool HasChanged(OrchestratorTestCaseExecutionDto testCaseExecution)
        {
            return VersionNumber != testCaseExecution.VersionNumber ||
                StartTime != testCaseExecution.StartTime ||
                EndTime != testCaseExecution.EndTime ||
                Status != testCaseExecution.Status ||
                Info != testCaseExecution.Info;
        }
    }
}
