using UiPath.TestManagementHub.Studio.Abstractions.Commands;
using UiPath.TestManagementHub.Studio.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Studio.Services;

/// <summary>
/// Service behind StudioController; each method takes a command already carrying the operation
/// context and the route id.
/// </summary>
public interface IStudioService
{
    /// <summary>
    /// Bulk find TestCases by AutomationId.
    /// </summary>
    Task<IEnumerable<StudioTestCaseDto>> GetByAutomationIdsAsync(IList<Guid> automationIds);

    /// <summary>
    /// Create a new test set execution for a project.
    /// </summary>
    Task<TestSetExecutionDto> CreateTestSetExecutionAsync(CreateTestSetExecution command);

    /// <summary>
    /// Create a new test case execution for a test set execution <see cref="Guid"/>.
    /// </summary>
    Task<TestCaseExecutionDto> CreateTestCaseExecutionAsync(CreateTestCaseExecution command);

    /// <summary>
    /// Create a new assertion for a test case execution <see cref="Guid"/>.
    /// </summary>
    Task CreateAssertionsAsync(CreateTestCaseExecutionAssertions command);

    /// <summary>
    /// Posts Robot logs for a test case execution <see cref="Guid"/>.
    /// </summary>
    Task CreateRobotLogsAsync(CreateRobotLogs createRobotLogs);

    /// <summary>
    /// Create a new test set execution attachment for a test set execution <see cref="Guid"/>.
    /// </summary>
    Task<TestSetExecutionAttachmentDto> CreateTestSetExecutionAttachmentAsync(CreateTestSetExecutionAttachment command);

    /// <summary>
    /// Create a new test case execution attachment for a test case execution <see cref="Guid"/>.
    /// </summary>
    Task<TestCaseExecutionAttachmentDto> CreateTestCaseExecutionAttachmentAsync(CreateTestCaseExecutionAttachment command);

    /// <summary>
    /// Create a new assertion with attachment for a test case execution <see cref="Guid"/>.
    /// </summary>
    Task<TestCaseExecutionAssertionDto> AssertionWithAttachmentAsync(CreateTestCaseExecutionAssertionWithAttachment command);
}
