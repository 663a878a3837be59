/*
 * AutoMapper mappings for test execution sync: an Orchestrator execution-synchronized event
 * becomes background task arguments and then a SyncTestExecution command, while create commands
 * for executions and test case logs become domain entities that are then projected to DTOs.
 */
using AutoMapper;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;
using UiPath.TestManagementHub.ServiceNow.Connector.BackgroundTasks;
using UiPath.TestManagementHub.ServiceNow.Connector.Domain;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Mapping
{
    public class ServiceNowExecutionProfile : Profile
    {
        public ServiceNowExecutionProfile()
        {
            // Only the two id members are renamed to their Tm-prefixed forms; the rest map by
            // matching names.
            CreateMap<OrchestratorTestExecutionSynchronized, ServiceNowOrchestratorBackgroundTaskArgs>()
                .ForMember(dest => dest.TmProjectId, opts => opts.MapFrom(src => src.ProjectId))
                .ForMember(dest => dest.TmTestExecutionId, opts => opts.MapFrom(src => src.TestExecutionId));

            CreateMap<ServiceNowOrchestratorBackgroundTaskArgs, SyncTestExecution>();

            CreateMap<CreateTestExecution, ServiceNowTestExecutionEntity>();
            CreateMap<ServiceNowTestExecutionEntity, ServiceNowTestExecutionDto>();
            CreateMap<CreateTestCaseLog, ServiceNowTestCaseLogEntity>();
            CreateMap<ServiceNowTestCaseLogEntity, ServiceNowTestCaseLogDto>();
        }
    }
}
