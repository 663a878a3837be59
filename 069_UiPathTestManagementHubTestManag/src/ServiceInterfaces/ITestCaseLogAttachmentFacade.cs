/*
 * Creates a test case log attachment from a command, with the caller naming the AttachmentSource,
 * and returns it as a DTO.
 */
using System.Threading.Tasks;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces
{
    public interface ITestCaseLogAttachmentFacade
    {
        Task<TestCaseLogAttachmentDto> CreateAsync(CreateTestCaseLogAttachment createTestCaseLogAttachment, AttachmentSource source);
    }
}
