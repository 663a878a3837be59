/*
 * Defines AutoMapper mappings that move test set data between Orchestrator DTOs, linked test set
 * commands, the stored LinkedTestSetEntity, ledger records and test management events.
 * Orchestrator DTOs become create and update commands, those commands map onto the entity, and the
 * entity maps out to DTOs. Members not configured explicitly map by matching property names.
 */
using AutoMapper;
using System;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.Orchestrator.Abstractions.OrchestratorMessages;
using UiPath.TestManagementHub.Orchestrator.BackgroundServices;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using TestSetDeleted = UiPath.TestManagementHub.Orchestrator.Abstractions.Events.TestSetDeleted;
using TestSetUpdated = UiPath.TestManagementHub.Orchestrator.Abstractions.Events.TestSetUpdated;

namespace UiPath.TestManagementHub.Orchestrator.Mapping;

public class TestSetProfile : Profile
{
    public TestSetProfile()
    {
        CreateMap<OrchestratorTestSetDto, TestSetApiDto>();

        // Id goes to TestSetId, and TmProjectId and FolderId are ignored, so they keep their
        // defaults unless set after mapping. An empty Guid Key becomes a null TestSetKey: Key
        // Guid.Empty gives null, while any other key is copied.
        CreateMap<OrchestratorTestSetDto, CreateLinkedTestSet>()
            .ForMember(dest => dest.TestSetId, opt => opt.MapFrom(src => src.Id))
            .ForMember(dest => dest.TmProjectId, opt => opt.Ignore())
            .ForMember(dest => dest.FolderId, opt => opt.Ignore())
            .ForMember(dest => dest.TestSetKey, opt => opt.MapFrom(src => src.Key != Guid.Empty ? src.Key : (Guid?)null));

        CreateMap<CreateLinkedTestSet, LinkedTestSetEntity>();

        // Id is ignored, so the command's own Id is not taken from the DTO. The Orchestrator Id
        // goes to TestSetId, with the same empty-key-to-null rule as the create map.
        CreateMap<OrchestratorTestSetDto, UpdateLinkedTestSet>()
            .ForMember(dest => dest.Id, opt => opt.Ignore())
            .ForMember(dest => dest.TestSetId, opt => opt.MapFrom(src => src.Id))
            .ForMember(dest => dest.TestSetKey, opt => opt.MapFrom(src => src.Key != Guid.Empty ? src.Key : (Guid?)null));

        CreateMap<OrchestratorTestSetDto, UpdateTestSet>()
            .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
            .ForMember(dest => dest.Id, opt => opt.Ignore());

        CreateMap<UpdateLinkedTestSet, LinkedTestSetEntity>();
        CreateMap<UpdateLinkedTestSetTmTestSetId, LinkedTestSetEntity>();

        CreateMap<UpdateAsDeletedLinkedTestSet, LinkedTestSetEntity>();
        CreateMap<LinkedTestSetEntity, LinkedTestSetDto>();
        CreateMap<LinkedTestSetEntity, LinkedTestSetWithFolderDto>();

        // A null ExternalTestSetId becomes Guid.Empty in Id rather than null, and the event's own
        // Id becomes TmTestSetId.
        CreateMap<TestSetCreated, UpdateLinkedTestSetTmTestSetId>()
            .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.ExternalTestSetId ?? Guid.Empty))
            .ForMember(dest => dest.TmTestSetId, opt => opt.MapFrom(src => src.Id));

        CreateMap<LedgerTestSet, TestSetDeleted>()
            .ForMember(dest => dest.TestSetId, opt => opt.MapFrom(src => src.Id))
            .ForMember(dest => dest.TestSetKey, opt => opt.MapFrom(src => src.Key));

        // The ledger's organization unit id and key fill the event's folder id and key.
        CreateMap<LedgerTestSet, TestSetUpdated>()
            .ForMember(dest => dest.TestSetId, opt => opt.MapFrom(src => src.Id))
            .ForMember(dest => dest.TestSetKey, opt => opt.MapFrom(src => src.Key))
            .ForMember(dest => dest.FolderId, opt => opt.MapFrom(src => src.OrganizationUnitId))
            .ForMember(dest => dest.FolderKey, opt => opt.MapFrom(src => src.OrganizationUnitKey));

        // Both directions map by matching member names only.
        CreateMap<TestSetTestCaseAssignmentsSyncArgs, TestSetUpdated>();
        CreateMap<TestSetUpdated, TestSetTestCaseAssignmentsSyncArgs>();

        // ExternalTestSetId becomes the Id of the linked test set to delete.
        CreateMap<DeleteExternalTestSet, DeleteLinkedTestSet>()
            .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.ExternalTestSetId));
    }
}
