/*
 * Defines the AutoMapper conversions between the attachment service's commands, entities, DTOs and
 * events. Members not named in ForMember or Ignore are matched by AutoMapper's name convention.
 * Deletion events from other areas are turned into attachment deletion commands here.
 */
using System.IO;
using System.Linq.Expressions;
using AutoMapper;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Domain;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Attachment.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Attachment.Mapping
{
    public class AttachmentProfile : Profile
    {
        public AttachmentProfile()
        {
            CreateMap<AttachmentEntity, AttachmentDto>();
            CreateMap<Abstractions.DTOs.UpdateAttachmentRequest, UpdateAttachment>();

            // Source and CreatedBy come from differently named command properties; FileName,
            // FileExtension and Id are not taken from the command.
            CreateMap<CreateAttachment, AttachmentEntity>()
                .ForMember(e => e.Source, opt => opt.MapFrom(c => c.AttachmentSource))
                .ForMember(e => e.CreatedBy, opt => opt.MapFrom(c => c.UserId))
                .Ignore(e => e.FileName)
                .Ignore(e => e.FileExtension)
                .Ignore(e => e.Id);

            CreateMap<CreateAssertionAttachment, AssertionAttachmentEntity>();
            CreateMap<AssertionAttachmentEntity, AssertionAttachmentDto>();

            // The event's AttachmentSource is read from the entity's Source, since the names
            // differ.
            CreateMap<AttachmentEntity, AttachmentCreatedOrUpdated>()
                .ForMember(evt => evt.AttachmentSource, opt => opt.MapFrom(ent => ent.Source))
                .Ignore(evt => evt.CorrelationId);

            // The extension is derived from the new name: for example, "report.pdf" gives ".pdf",
            // and a name without a dot gives an empty string.
            CreateMap<UpdateAttachment, AttachmentEntity>()
                .ForMember(e => e.FileName, opt => opt.MapFrom(c => c.NewFileName))
                .ForMember(e => e.FileExtension, opt => opt.MapFrom(c => Path.GetExtension(c.NewFileName)))
                .Ignore(e => e.Id)
                .Ignore(e => e.CorrelationId);

            CreateMap<DeleteAttachment, AttachmentDeleted>();
            CreateMap<AttachmentEntity, AttachmentDeleted>();

            // The Id of a deleted requirement, test set, test case or test execution becomes
            // ObjectId, producing a command for the attachments linked to that object.
            CreateMap<RequirementDeleted, DeleteAttachmentByObjectId>()
                .ForMember(e => e.ObjectId, opt => opt.MapFrom(c => c.Id));

            CreateMap<TestSetDeleted, DeleteAttachmentByObjectId>()
                .ForMember(e => e.ObjectId, opt => opt.MapFrom(c => c.Id));

            CreateMap<TestCaseDeleted, DeleteAttachmentByObjectId>()
                .ForMember(e => e.ObjectId, opt => opt.MapFrom(c => c.Id));

            CreateMap<TestExecutionDeleted, DeleteAttachmentByObjectId>()
                .ForMember(e => e.ObjectId, opt => opt.MapFrom(c => c.Id));

            CreateMap<AttachmentTagEntity, AttachmentTagDto>();

            CreateMap<CopyAttachment, CreateAttachment>();

            CreateMap<AttachmentExpirationInfoEntity, AttachmentExpirationInfoDto>();
            CreateMap<AddAttachmentExpirationInfo, AttachmentExpirationInfoEntity>();
        }
    }
}
