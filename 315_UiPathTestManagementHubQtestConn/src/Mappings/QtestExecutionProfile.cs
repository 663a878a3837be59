/*
 * AutoMapper mappings for test executions and test case logs. The Orchestrator sync event is
 * mapped to background task arguments and then to the qTest sync command. Create commands become
 * entities, and entities become DTOs, purely by matching member names.
 */
using AutoMapper;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.Qtest.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Qtest.Connector.Domain;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Qtest.Connector.Mappings;

public class QtestExecutionProfile : Profile
{
    public QtestExecutionProfile()
    {
        // TestExecutionId lands in TmTestExecutionId, the value QtestOrchestratorHandler turns
        // into its deduplication scope.
        CreateMap<OrchestratorTestExecutionSynchronized, QtestOrchestratorBackgroundTaskArgs>()
            .ForMember(dest => dest.TmProjectId, opts => opts.MapFrom(src => src.ProjectId))
            .ForMember(dest => dest.TmTestExecutionId, opts => opts.MapFrom(src => src.TestExecutionId));

        CreateMap<QtestOrchestratorBackgroundTaskArgs, SyncQtestTestExecution>();

        CreateMap<CreateTestExecution, QtestTestExecutionEntity>();
        CreateMap<QtestTestExecutionEntity, QtestTestExecutionDto>();

        CreateMap<CreateTestCaseLog, QtestTestCaseLogEntity>();
        CreateMap<QtestTestCaseLogEntity, QtestTestCaseLogDto>();
    }
}
