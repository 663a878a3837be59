/*
 * Builds a generic attachment command from a test-case-log attachment request and binds it to the
 * test case log as its owning object. It sends the command to the attachment service through a
 * proxy, then maps the stored attachment back into a test-case-log DTO.
 */
using System.Threading.Tasks;
using AutoMapper;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public class TestCaseLogAttachmentFacade : ITestCaseLogAttachmentFacade
{
    private readonly IServiceProxy<IAttachmentService> _attachmentService;
    private readonly IMapper _mapper;

    public TestCaseLogAttachmentFacade(IServiceProxy<IAttachmentService> attachmentService, IMapper mapper)
    {
        _attachmentService = attachmentService;
        _mapper = mapper;
    }

    public async Task<TestCaseLogAttachmentDto> CreateAsync(
        CreateTestCaseLogAttachment createTestCaseLogAttachment,
        AttachmentSource source)
    {
        // Mapping copies the request's fields; the lines after it overwrite source, owner id and
        // owner type so that mapping cannot leave them unset.
        var command = _mapper.Map<CreateAttachment>(createTestCaseLogAttachment);
        command.AttachmentSource = source;
        command.ObjectId = createTestCaseLogAttachment.TestCaseLogId;
        command.ObjectType = ObjectType.TestCaseLog;
        var attachment = await _attachmentService.Service.HandleStreamAsync(command);
        var dto = _mapper.Map<TestCaseLogAttachmentDto>(attachment);
        // The owner id is copied back explicitly, so the returned DTO's TestCaseLogId is whatever
        // object the stored attachment reports.
        dto.TestCaseLogId = attachment.ObjectId;
        return dto;
    }
}
