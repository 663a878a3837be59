/*
 * Registers AutoMapper mappings that turn test execution create and update commands into entities
 * or import commands, and entities into DTOs, renaming fields whose names differ.
 */
using AutoMapper;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Domain;

namespace UiPath.TestManagementHub.Orchestrator.Mapping;

public class TestExecutionProfile : Profile
{
    public TestExecutionProfile()
    {
        CreateMap<CreateTestExecution, TestExecutionEntity>()
            .ForMember(e => e.ProjectId,
                opt => opt.MapFrom(c => c.TmProjectId))
            .Ignore(e => e.Id);

        // The same create command also feeds the import command: TmTestSetId becomes TestSetId,
        // and StartTime and EndTime become ExecutionStart and ExecutionFinished.
        CreateMap<CreateTestExecution, TestManagement.Abstractions.Commands.CreateTestExecutionFromImport>()
            .ForMember(e => e.TestSetId, 
                opt => opt.MapFrom(c => c.TmTestSetId))
            .ForMember(e => e.ExecutionStart, 
                opt => opt.MapFrom(c => c.StartTime))
            .ForMember(e => e.ExecutionFinished, 
                opt => opt.MapFrom(c => c.EndTime))
            .Ignore(e => e.Id)
            .Ignore(e => e.CorrelationId)
            .Ignore(e => e.Name);

        CreateMap<UpdateTestExecution, TestExecutionEntity>()
            .ForMember(dest => dest.Version, opt => opt.Condition(source => source.Version != null));

        // A null entity Version leaves the DTO's Version at its default.
        CreateMap<TestExecutionEntity, TestExecutionDto>()
            .ForMember(dest => dest.Version, opt => opt.Condition(source => source.Version != null));

    }
}
