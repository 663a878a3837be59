/*
 * AutoMapper profile for test set executions. It maps request models to commands, commands to
 * domain entities, and entities and read models to DTOs. Some DTO fields are excluded from
 * automatic mapping.
 */
using AutoMapper;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Mapping.Profiles;

internal class TestSetExecutionProfile : Profile
{
    public TestSetExecutionProfile()
    {
        // Ignoring IsStopRequested and AggregatedStatus stops AutoMapper filling them from the
        // source and keeps configuration validation from reporting them unmapped.
        CreateMap<TestSetExecution, TestSetExecutionDto>()
            .ForMember(dest => dest.IsStopRequested, opt => opt.Ignore())
            .ForMember(dest => dest.AggregatedStatus, opt => opt.Ignore());



        CreateMap<TestSetBulkCloneResult, TestSetBulkCloneResultDto>();

        // IncludeAllDerived extends this configuration to maps of derived source types. Only
        // AggregatedStatus is ignored here, so IsStopRequested is mapped by convention.
        CreateMap<TestSetExecutionModel, TestSetExecutionDto>()
            .IncludeAllDerived()
            .ForMember(dest => dest.AggregatedStatus, opt => opt.Ignore());

        CreateMap<TestSetExecutionListModel, TestSetExecutionListDto>()
            .IncludeAllDerived()
            .ForMember(dest => dest.IsStopRequested, opt => opt.Ignore())
            .ForMember(dest => dest.AggregatedStatus, opt => opt.Ignore());
        // Together with the request-to-command maps below, this completes the chain from API
        // request to command to entity.
        CreateMap<CreateTestSetExecution, TestSetExecution>();
        CreateMap<TestSetExecutionDetails, TestSetExecutionDetailsDto>().IncludeAllDerived();
        CreateMap<CreateTestSetExecutionRequest, CreateTestSetExecution>();
        CreateMap<CreateTestSetExecutionsRequest, CreateTestSetExecutions>();
        CreateMap<UpdateTestSetExecutionStatusRequest, UpdateTestSetExecutionStatus>();
    }
}
