/*
 * Declares the cross-context operations that attach files to test executions, either to one
 * execution or to several at once, with each call tagged by the AttachmentSource the file came
 * from.
 */
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

/// <summary>
///     Facade interface for test execution attachment cross-context operations
/// </summary>
public interface ITestExecutionAttachmentFacade
{
    Task<TestExecutionAttachmentDto> CreateAsync(CreateTestExecutionAttachment createTestExecutionAttachment,
        AttachmentSource source);

    /// <summary>
    /// Applies one attachment payload to many test executions in a single call, with one source
    /// value for all of them.
    /// </summary>
    Task AddSameAttachmentForMultipleTestExecutionsAsync(AddSameAttachmentForMultipleTestExecutions addSameAttachment,
        AttachmentSource source);
}
