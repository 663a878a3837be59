using System;
using AutoMapper;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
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
        // the notification of a run's end goes to the user who started it
        CreateMap<TestExecutionUpdated, CreateTestExecutionNotification>().ForMember(command => command.UserId, o => o.MapFrom(e => e.CreatedBy));
        CreateMap<TestExecutionEntity, TestExecutionWithStatsDto>();
        CreateMap<TestExecutionEntity, TestExecutionWithStatsExportDto>();
        // the view's execution gives the rest of the DTO
        CreateMap<TestExecutionWithStatsView, TestExecutionWithStatsDto>().IncludeMembers(view => view.TestExecution);
        CreateMap<TestExecutionWithStatsView, TestExecutionWithStatsExportDto>().IncludeMembers(view => view.TestExecution);
        CreateMap<TestExecutionWithStatsDto, TestExecutionWithStatsExportDto>();

        // Commands
        CreateMap<CreateTestExecutionRequest, CreateTestExecution>();
        CreateMap<CreateTestExecution, TestExecutionEntity>();
        CreateMap<CreateTestExecutionFromImport, TestExecutionEntity>();
        CreateMap<CreateTestExecutionFromProjectImport, TestExecutionEntity>();
        CreateMap<CreateTestExecutionFromStudio, TestExecutionEntity>();
        CreateMap<UpdateTestExecutionFromImport, TestExecutionEntity>();
        CreateMap<UpdateExecutionType, TestExecutionEntity>();
        CreateMap<UpdateEnforceExecutionOrder, TestExecutionEntity>();
        // The service's update hook sets what a start, a re-run start or a reporting date changes.
        CreateMap<StartTestExecution, TestExecutionEntity>().ForAllMembers(opt => opt.Ignore());
        CreateMap<StartTestReExecution, TestExecutionEntity>().ForAllMembers(opt => opt.Ignore());
        CreateMap<SetReportingDate, TestExecutionEntity>().ForAllMembers(opt => opt.Ignore());
        // A finish ends the run now; the hook turns an autonomous or Studio run's status to cancelled.
        CreateMap<FinishTestExecution, TestExecutionEntity>().AfterMap((_, entity) => FinishNow(entity)).ForAllMembers(opt => opt.Ignore());
        CreateMap<FinishTestReExecution, TestExecutionEntity>().AfterMap((_, entity) => FinishNow(entity)).ForAllMembers(opt => opt.Ignore());
        CreateMap<StartTestExecution, TestExecutionStarted>();
        CreateMap<FinishTestExecution, TestExecutionFinished>();
        CreateMap<StartTestReExecution, TestReExecutionStarted>();
        CreateMap<ReExecuteTestExecutionRequest, StartTestReExecution>();
        CreateMap<ReExecuteTestCaseLogRequest, StartTestCaseReExecution>();
    }

    private static void FinishNow(TestExecutionEntity entity)
    {
        entity.ExecutionFinished = DateTime.UtcNow;
        entity.Status = TestExecutionStatus.Finished;
    }
}
