/*
 * One test result row, sent in arrays to CreateTestResultAsync and returned by the result methods.
 * Outcome and State use the string enum converters declared with TestRunDto, so they travel as
 * names such as "Passed".
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class TestCaseResultDto
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("startedDate")]
    public DateTime? StartedDate { get; set; }

    [JsonProperty("completedDate")]
    public DateTime? CompletedDate { get; set; }

    /// <summary>
    /// Duration in milliseconds as a double; a run lasting 1.5 seconds is 1500.
    /// </summary>
    [JsonProperty("durationInMs")]
    public double DurationInMs { get; set; }

    /// <summary>
    /// Non-nullable, so an unset Outcome serializes as Unspecified, the first enum member.
    /// </summary>
    [JsonProperty("outcome")]
    public TestResultOutcome Outcome { get; set; }

    [JsonProperty("comment")]
    public string Comment { get; set; }

    [JsonProperty("stackTrace")]
    public string StackTrace { get; set; }

    [JsonProperty("revision")]
    public int Revision { get; set; }

    [JsonProperty("state")]
    public TestRunState State { get; set; }

    [JsonProperty("testPoint")]
    public ShallowReferenceDto TestPoint { get; set; }

    [JsonProperty("priority")]
    public int Priority { get; set; }

    /// <summary>
    /// Non-nullable DateTime; a missing createdDate leaves DateTime.MinValue.
    /// </summary>
    [JsonProperty("createdDate")]
    public DateTime CreatedDate { get; set; }

    [JsonProperty("testCaseTitle")]
    public string TestCaseTitle { get; set; }

    [JsonProperty("testCaseRevision")]
    public int TestCaseRevision { get; set; }

    [JsonProperty("testPlan")]
    public ShallowReferenceDto TestPlan { get; set; }

    [JsonProperty("testSuite")]
    public ShallowReferenceDto TestSuite { get; set; }

    [JsonProperty("testRun")]
    public ShallowReferenceDto TestRun { get; set; }
}
