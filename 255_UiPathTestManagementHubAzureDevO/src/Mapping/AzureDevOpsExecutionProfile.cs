using AutoMapper;
using UiPath.TestManagementHub.AzureDevOps.Connector.BackgroundTasks;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Mapping;

/// <summary>
/// The synchronized test execution event to the background task's args, and the args to the sync
/// command.
/// </summary>
public class AzureDevOpsExecutionProfile : Profile
{
    public AzureDevOpsExecutionProfile()
    {
        CreateMap<OrchestratorTestExecutionSynchronized, AzureDevOpsOrchestratorBackgroundTaskArgs>()
            .ForMember(dest => dest.TmProjectId, opts => opts.MapFrom(src => src.ProjectId))
            .ForMember(dest => dest.TmTestExecutionId, opts => opts.MapFrom(src => src.TestExecutionId));

        CreateMap<AzureDevOpsOrchestratorBackgroundTaskArgs, SyncAzureDevOpsTestExecution>();
    }
}
