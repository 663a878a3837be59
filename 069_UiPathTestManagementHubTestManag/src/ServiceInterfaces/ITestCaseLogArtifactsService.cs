/*
 * Gathers what one test case log produced, addressed by its id. That covers its assertions as DTOs
 * or rendered as a Markdown string, its robot logs, and the test case log itself.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

public interface ITestCaseLogArtifactsService
{
    Task<IEnumerable<TestCaseLogAssertionDto>> GetAssertionsByTestCaseLogIdAsync(Guid testCaseLogId);
    Task<string> GetAssertionsByTestCaseLogIdInMarkdownFormatAsync(Guid testCaseLogId);
    Task<IEnumerable<RobotLogsDto>> GetRobotLogsByTestCaseLogIdAsync(Guid testCaseLogId);
    Task<TestCaseLogDto> GetTestCaseExecutionByTestCaseLogIdAsync(Guid testCaseLogId);
}
