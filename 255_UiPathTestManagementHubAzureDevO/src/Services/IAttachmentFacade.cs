using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Services;

/// <summary>
/// Attachments of test case logs, read from the Orchestrator (AttachmentFacade).
/// </summary>
public interface IAttachmentFacade
{
    IAsyncEnumerable<AttachmentContentDto> GetAttachmentsForLogs(IEnumerable<TestCaseLogDto> testCaseLogs);
}
