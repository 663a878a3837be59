/*
 * Describes one run of a test case within a test execution: its ids, automation details, result,
 * timing, robot and host, arguments and order. Result values are written as enum names through
 * StringEnumConverter. BusinessResult is derived from Result and HasError rather than stored.
 * ToString emits the whole object as JSON.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TestCaseLogDto
    {
        /// <summary>
        /// A bare JsonProperty keeps the member name, so this key is Id while most others are
        /// camelCase. Result below likewise keeps the key Result.
        /// </summary>
        [JsonProperty]
        public Guid Id { get; set; }

        [JsonProperty("testCaseId")]
        public Guid TestCaseId { get; set; }

        [JsonProperty("projectId")]
        public Guid ProjectId { get; set; }

        [JsonProperty("automationId")]
        public Guid? AutomationId { get; set; }

        [JsonProperty("automationProjectName")]
        public string AutomationProjectName { get; set; }

        [JsonProperty("automationTestCaseName")]
        public string AutomationTestCaseName { get; set; }

        [JsonProperty("testExecutionId")]
        public Guid TestExecutionId { get; set; }

        [JsonProperty("variationId")]
        public string VariationId { get; set; }

        [JsonProperty("testCaseVersion")]
        public string TestCaseVersion { get; set; }

        [JsonProperty("externalTestExecutionId")]
        public string ExternalTestExecutionId { get; set; }

        /// <summary>
        /// StringEnumConverter writes the member name, such as Passed, instead of its number.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public Result Result { get; set; }

        [JsonProperty("hasError")]
        public bool HasError { get; set; }

        [JsonProperty("executionType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ExecutionType ExecutionType { get; set; }

        /// <summary>
        /// Computed on every read. If HasError is true the value is Failed; otherwise Result is
        /// passed through. For example, Result Passed with HasError true serializes businessResult
        /// as Failed. Result.Failed names the enum member, not this class's Result property. There
        /// is no setter, so incoming JSON for this key is ignored.
        /// </summary>
        [JsonProperty("businessResult")]
        [JsonConverter(typeof(StringEnumConverter))]
        public Result BusinessResult => HasError ? Result.Failed : Result;

        [JsonProperty("executionStart")]
        public DateTime? ExecutionStart { get; set; }

        [JsonProperty("executionEnd")]
        public DateTime? ExecutionEnd { get; set; }

        [JsonProperty("executedBy")]
        public string ExecutedBy { get; set; }

        [JsonProperty("detailLink")]
        public string DetailLink { get; set; }

        [JsonProperty("defectId")]
        public Guid DefectId { get; set; }

        [JsonProperty("hostMachineName")]
        public string HostMachineName { get; set; }

        [JsonProperty("info")]
        public string Info { get; set; }

        [JsonProperty("inputArguments")]
        public string InputArguments { get; set; }

        [JsonProperty("outputArguments")]
        public string OutputArguments { get; set; }

        [JsonProperty("robotName")]
        public string RobotName { get; set; }

        /// <summary>
        /// JsonIgnore keeps this flag out of both serialized output and deserialization.
        /// </summary>
        [JsonIgnore]
        public bool SynchronizationComplete { get; set; }

        [JsonProperty("runId")]
        public int RunId { get; set; }

        [JsonProperty("updated")]
        public DateTime Updated { get; set; }

        [JsonProperty("executionOrder")]
        public int ExecutionOrder { get; set; }

        [JsonProperty("originalResult")]
        [JsonConverter(typeof(StringEnumConverter))]
        public Result OriginalResult { get; set; }

        /// <summary>
        /// Uses default settings, so the output includes businessResult but never
        /// SynchronizationComplete.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
