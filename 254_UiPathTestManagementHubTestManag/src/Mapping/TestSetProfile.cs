using Microsoft.AspNetCore.JsonPatch;
using Microsoft.AspNetCore.JsonPatch.Operations;
using AutoMapper;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

/// <summary>
/// Test set maps: entity to DTO and events, requests to commands, commands to the entity, test
/// case assignments and the clone options.
/// </summary>
public class TestSetProfile : Profile
{
    public TestSetProfile()
    {
        CreateMap<TestSetEntity, TestSetDto>();
        CreateMap<TestSetEntity, TestSetCreated>();
        CreateMap<TestSetEntity, TestSetUpdated>();
        CreateMap<TestSetEntity, TestSetDeleted>();
        CreateMap<TestSetTestCaseAssignmentEntity, TestSetTestCaseAssignmentDto>();

        CreateMap<CloneRequest<CloneTestSetRequest>, CloneCommand<CloneTestSet>>();
        CreateMap<CloneTestSetRequest, CloneTestSet>();
        CreateMap<CloneTestSet, CloneTestSetBackgroundTaskArgs>();

        // Commands
        CreateMap<CreateTestSetRequest, CreateTestSet>();
        CreateMap<ExternalTestSetCreated, CreateTestSet>();
        CreateMap<CreateTestSet, TestSetEntity>();
        CreateMap<UpdateTestSetRequest, UpdateTestSet>();
        CreateMap<UpdateTestSet, TestSetEntity>();
        CreateMap<TrackModification, TestSetEntity>();
        // json-patch: a patch of the DTO is applied to the stored entity
        CreateMap<JsonPatchDocument<TestSetDto>, JsonPatchDocument<TestSetEntity>>();
        CreateMap<Operation<TestSetDto>, Operation<TestSetEntity>>();

        // One event from the whole collection; the test set id comes from the first assignment.
        CreateMap<IEnumerable<TestSetTestCaseAssignmentEntity>, TestCasesUnassignedFromTestSet>()
            .ForMember(dest => dest.TestCasesUnassigned, opt =>
                opt.MapFrom(src => src.Select(x => x.TestCaseId).ToList()))
            .ForMember(dest => dest.TestSetId, opt =>
                opt.MapFrom(src => src.Select(x => x.TestSetId).FirstOrDefault()));
    }
}
