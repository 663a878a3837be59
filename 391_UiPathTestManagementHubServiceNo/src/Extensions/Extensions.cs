/*
 * Converts test case logs into ServiceNow test result payloads: each log's test case id is
 * resolved to a ServiceNow SysId, its result becomes an outcome string, and its variation and
 * start and end times go into a comment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UiPath.TestManagementHub.ServiceNow.Api.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Extensions;

public static class Extensions
{
    /// <summary>
    /// Null yields an empty string; the zone text is added to the format pattern after a space, and
    /// Trim drops that trailing space when the zone is empty.
    /// </summary>
    public static string ToServiceNowDateTimeString(this DateTime? dateTime, string timeZoneInfo = "")
    {
        return dateTime?.ToString("yyyy-MM-dd HH:mm:ss " + timeZoneInfo, DateTimeFormatInfo.InvariantInfo)
            .Trim() ?? string.Empty;
    }

    public static TestResultDto ToServiceNowTestResult(this TestCaseLogDto testCaseLog,
        Guid correlationId, IDictionary<Guid, string> tmTestCaseIdToSysId)
    {
        var tmTestCaseId = testCaseLog.TestCaseId;

        // The IDictionary indexer throws KeyNotFoundException when the test case has no SysId
        // entry, so the caller must supply an entry for every log's test case.
        var testCaseSysId = tmTestCaseIdToSysId[tmTestCaseId];
        var outcomeStatus = GetTestOutcomeStatusFromResult(testCaseLog.Result);
        var comment = BuildComment(testCaseLog);

        return new TestResultDto
        {
            Result = outcomeStatus,
            Comments = comment,
            TestCaseSysId = testCaseSysId,
            CorrelationId = correlationId.ToString()
        };
    }

    /// <summary>
    /// For variation v1 this gives "Variation: v1; Start time: … (UTC); End time: … (UTC)"; with no
    /// variation the prefix is dropped, and a null time leaves its slot empty.
    /// </summary>
    private static string BuildComment(TestCaseLogDto testCaseLog)
    {
        // Assemble the comment for ServiceNow
        var variationPrefix = string.IsNullOrEmpty(testCaseLog.VariationId)
            ? string.Empty
            : $"Variation: {testCaseLog.VariationId}; ";

        var startTime = testCaseLog.ExecutionStart.ToServiceNowDateTimeString("(UTC)");
        var endTime = testCaseLog.ExecutionEnd.ToServiceNowDateTimeString("(UTC)");

        return $"{variationPrefix}Start time: {startTime}; End time: {endTime}";
    }

    /// <summary>
    /// Any Result other than Passed or Failed, including values not listed, is reported as none.
    /// </summary>
    private static string GetTestOutcomeStatusFromResult(Result result)
        => result switch
        {
            Result.None => "none",
            Result.Passed => "passed",
            Result.Failed => "failed",
            _ => "none"
        };
}
