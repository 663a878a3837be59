/*
 * An AutoMapper profile that registers conversions between reporting commands, test-management
 * events, persistence entities and DTOs. Most maps rely on AutoMapper matching members by name.
 * The explicit ForMember calls cover a single rename: commands carry TestExecutionId while the
 * entity key and the upstream events use Id.
 */
using AutoMapper;

using UiPath.TestManagementHub.Reporting.Abstractions.Commands;
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;
using UiPath.TestManagementHub.Reporting.Abstractions.Events;
using UiPath.TestManagementHub.Reporting.Abstractions.RequestModels;
using UiPath.TestManagementHub.Reporting.Domain;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Reporting.Mapping;

public class ReportingProfile : Profile
{
    public ReportingProfile()
    {
        CreateMap<ExecutionResultEntity, TestResultsDto>();
        
        // For example, a CreateExecutionResult with TestExecutionId = X yields an entity with Id =
        // X, so the result row shares its key with the test execution.
        CreateMap<CreateExecutionResult, ExecutionResultEntity>()
            .ForMember(ent => ent.Id, opt => opt.MapFrom(cmd => cmd.TestExecutionId));
        
        CreateMap<UpdateExecutionResult, ExecutionResultEntity>()
            .ForMember(ent => ent.Id, opt => opt.MapFrom(cmd => cmd.TestExecutionId));
        
        CreateMap<CreateExecutionResult, ExecutionResultCreated>();
        CreateMap<DeleteExecutionResult, ExecutionResultDeleted>();
        
        CreateMap<InsightsRequestModel, CreateInsightsRequest>();
        CreateMap<CreateInsightsRequest, InsightsRequestEntity>();
        CreateMap<UpdateInsightsRequest, InsightsRequestEntity>();
        CreateMap<DeleteInsightsRequest, InsightsRequestEntity>();

        CreateMap<InsightsRequestEntity, InsightsRequestDto>();
        CreateMap<InsightsRequestEntity, InsightsRequestApiDto>();
        
        // AutoMapper maps are one-way, so both directions between the API DTO and the internal DTO
        // are registered separately.
        CreateMap<InsightsRequestApiDto, InsightsRequestDto>();
        CreateMap<InsightsRequestDto, InsightsRequestApiDto>();

        // This is the reverse rename: the event's Id becomes the command's TestExecutionId, which
        // the maps above then turn back into the entity Id.
        CreateMap<TestExecutionResultOverriden, UpdateExecutionResult>()
            .ForMember(ent => ent.TestExecutionId, opt => opt.MapFrom(cmd => cmd.Id));
        
        CreateMap<TestReExecutionFinished, UpdateExecutionResult>()
            .ForMember(ent => ent.TestExecutionId, opt => opt.MapFrom(cmd => cmd.Id));

        // TestReExecutionFinished is mapped to both the update and the create command, so either
        // can be built from the same event.
        CreateMap<TestReExecutionFinished, CreateExecutionResult>()
            .ForMember(ent => ent.TestExecutionId, opt => opt.MapFrom(cmd => cmd.Id));
    }
}
