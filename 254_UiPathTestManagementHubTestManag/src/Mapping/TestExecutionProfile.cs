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
/// Test execution maps: entity and the statistics view to DTOs and events, requests to commands,
/// commands to the entity and to the start and finish events.
/// </summary>
public class TestExecutionProfile : Profile
{
    public TestExecutionProfile()
    {
        CreateMap<TestExecutionEntity, TestExecutionDto>();
        CreateMap<TestExecutionEntity, TestExecutionCreated>();
        CreateMap<TestExecutionEntity, TestExecutionUpdated>();
        CreateMap<TestExecutionEntity, TestExecutionDeleted>();
        CreateMap<TestExecutionEntity, TestExecutionWithStatsDto>();
        CreateMap<TestExecutionWithStatsView, TestExecutionWithStatsDto>();
        CreateMap<TestExecutionWithStatsView, TestExecutionWithStatsExportDto>();
        CreateMap<TestExecutionWithStatsDto, TestExecutionWithStatsExportDto>();

        // Commands
        CreateMap<CreateTestExecutionRequest, CreateTestExecution>();
        CreateMap<CreateTestExecution, TestExecutionEntity>();
        CreateMap<StartTestExecution, TestExecutionStarted>();
        CreateMap<FinishTestExecution, TestExecutionFinished>();
        CreateMap<StartTestReExecution, TestReExecutionStarted>();
        CreateMap<ReExecuteTestExecutionRequest, StartTestReExecution>();
        CreateMap<ReExecuteTestCaseLogRequest, StartTestCaseReExecution>();
    }
}
