/*
 * Passes test execution attachments to the attachment service, filling in the object type, object
 * id and source that the service needs. A single attachment is uploaded as a stream, and the
 * stored result is mapped back to a test execution DTO. When one file must go to several test
 * executions, it is uploaded once for the first execution. Each remaining execution then gets a
 * copy that points at the stored file's location.
 */
using UiPath.TestManagementHub.Common.Enums;
using AutoMapper;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using Attachment_Commands = UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Common;
namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public class TestExecutionAttachmentFacade : ITestExecutionAttachmentFacade
    {
        private readonly IServiceProxy<IAttachmentService> _attachmentService;
        private readonly IMapper _mapper;

        public TestExecutionAttachmentFacade(IServiceProxy<IAttachmentService> attachmentService, IMapper mapper)
        {
            _attachmentService = attachmentService;
            _mapper = mapper;
        }

        public async Task<TestExecutionAttachmentDto?> CreateAsync(CreateTestExecutionAttachment createTestExecutionAttachment, AttachmentSource source)
        {
            Attachment_Commands.CreateAttachment command = _mapper.Map<Attachment_Commands.CreateAttachment>(createTestExecutionAttachment);
            // These assignments come after mapping, so they override any source, object id or
            // object type the mapper set.
            command.AttachmentSource = source;
            command.ObjectId = createTestExecutionAttachment.TestExecutionId;
            command.ObjectType = ObjectType.TestExecution;

            var attachment = await _attachmentService.Service.HandleStreamAsync(command);
            var dto = _mapper.Map<TestExecutionAttachmentDto>(attachment);

            // The execution id is taken from the stored attachment's object id, which was set to
            // TestExecutionId above.
            dto.TestExecutionId = attachment.ObjectId;

            return dto;
        }

        public async Task AddSameAttachmentForMultipleTestExecutionsAsync(AddSameAttachmentForMultipleTestExecutions addSameAttachment, AttachmentSource source)
        {
            // Rejects a null or empty list, because there would be no execution to attach the file
            // to.
            if (addSameAttachment.ProjectIdsAndTestExecutionIds?.Any() != true)
            {
                throw new CustomInvalidOperationException(Common.Exceptions.ApplicationErrorCode.Conflict_CreateAttachment_Multiple, "There should be at least one TestExecutionId-ProjectId tuple");
            }

            Attachment_Commands.CreateAttachment command = _mapper.Map<Attachment_Commands.CreateAttachment>(addSameAttachment);
            command.AttachmentSource = source;
            // Only the first tuple's execution receives the uploaded stream. For example, three
            // tuples give one upload and two copies.
            command.ObjectId = addSameAttachment.ProjectIdsAndTestExecutionIds.First().TestExecutionId;
            command.ObjectType = ObjectType.TestExecution;

            var attachment = await _attachmentService.Service.HandleStreamAsync(command);

            // With a single tuple, no copies are made.
            if (addSameAttachment.ProjectIdsAndTestExecutionIds.Count() > 1)
            {
                foreach (var item in addSameAttachment.ProjectIdsAndTestExecutionIds.Skip(1))
                {
                    // Each copy reuses the uploaded file's Location and the request's file name,
                    // size, tags and correlation id. It takes its own execution id and project id
                    // from the tuple.
                    Attachment_Commands.CopyAttachment copyAttachment = new Attachment_Commands.CopyAttachment
                    {
                        ObjectType = ObjectType.TestExecution,
                        ObjectId = item.TestExecutionId,
                        AttachmentSource = source,
                        FileName = addSameAttachment.FileName,
                        FileSize = addSameAttachment.FileSize,
                        Location = attachment.Location,
                        ProjectId = item.ProjectId,
                        Tags = addSameAttachment.Tags,
                        CorrelationId = addSameAttachment.CorrelationId
                    };

                    // Copies run one at a time. If one fails, the upload and the earlier copies
                    // are not undone here, and the later tuples are not processed.
                    await _attachmentService.Service.CopyAsync(copyAttachment);
                }
            }
        }
    }
}
