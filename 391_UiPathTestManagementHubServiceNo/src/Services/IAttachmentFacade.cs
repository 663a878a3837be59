using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Services;

/// <summary>
/// Attachments of a test case log, read from the Orchestrator (AttachmentFacade).
/// </summary>
public interface IAttachmentFacade
{
    IAsyncEnumerable<AttachmentContentDto> GetAttachmentsForLogAsync(TestCaseLogDto testCaseLog);
}
