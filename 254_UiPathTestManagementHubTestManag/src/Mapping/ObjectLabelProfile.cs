/*
 * Registers AutoMapper maps for object labels: request DTOs become commands, commands become
 * entities and created or deleted events, and entities become DTOs. Members match by name, except
 * that the label text is called Label on commands and events but Name on the entity.
 */
using AutoMapper;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

public class ObjectLabelProfile : Profile
{
    public ObjectLabelProfile()
    {
        #region Domain
        CreateMap<ObjectLabelEntity, ObjectLabelDto>();
        CreateMap<CreateObjectLabel, ObjectLabelEntity>()
            .ForMember(dst => dst.Name, opt => opt.MapFrom(src => src.Label));
        #endregion

        #region Commands
        CreateMap<CreateObjectLabel, ObjectLabelCreated>();
        CreateMap<CreateObjectLabelRequest, CreateObjectLabel>();
        CreateMap<DeleteObjectLabel, ObjectLabelDeleted>();
        CreateMap<DeleteObjectLabelRequest, DeleteObjectLabel>();
        #endregion

        #region Queries
        // Lets a deleted event be built from the stored entity by copying its Name back into
        // Label.
        CreateMap<ObjectLabelEntity, ObjectLabelDeleted>()
            .ForMember(dst => dst.Label, opt 
                => opt.MapFrom(src => src.Name));
        #endregion

        #region Custom cross-aggregate flows

        // Turns a test-case label command into the generic multi-label command. TestCaseId becomes
        // ObjectId, and ObjectType is always set to TestCase, whatever the source holds.
        CreateMap<CreateTestCaseLabels, CreateMultipleObjectLabels>()
            .ForMember(dst => dst.ObjectId, opt => opt.MapFrom(src => src.TestCaseId))
            .ForMember(dst => dst.ObjectType, opt => opt.MapFrom(src => ObjectType.TestCase));

        CreateMap<BulkAddLabelsRequestDto, BulkAddLabels>();
        CreateMap<BulkRemoveLabelsRequestDto, BulkRemoveLabels>();

        #endregion
    }
}
