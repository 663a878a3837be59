using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Enums;

namespace UiPath.TestManagementHub.XRay.Connector.XRayApi.Serialization.Post
{
    /// <summary>
    /// Execution results sent to Xray; a blank key lets Xray create a new test execution issue.
    /// </summary>
    public class ImportExecutionResults
    {
        [JsonProperty("testExecutionKey", NullValueHandling = NullValueHandling.Ignore)]
        public string TestExecutionKey { get; set; }

        [JsonProperty("info")]
        public ExecutionInfo Info { get; set; } = new();

        [JsonProperty("tests")]
        public List<TestRun> Tests { get; set; } = new();
    }

    /// <summary>
    /// The test execution issue's summary, dates and Jira project.
    /// </summary>
    public class ExecutionInfo
    {
        [JsonProperty("project", NullValueHandling = NullValueHandling.Ignore)]
        public string Project { get; set; }

        [JsonProperty("summary")]
        public string Summary { get; set; }

        [JsonProperty("startDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? StartDate { get; set; }

        [JsonProperty("finishDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? FinishDate { get; set; }
    }

    /// <summary>
    /// One test's result; the client writes Status in the words of the Xray edition it talks to.
    /// </summary>
    public class TestRun
    {
        [JsonProperty("testKey")]
        public string TestKey { get; set; }

        [JsonProperty("start", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? Start { get; set; }

        [JsonProperty("finish", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? Finish { get; set; }

        [JsonIgnore]
        public Result Result { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }
    }
}
