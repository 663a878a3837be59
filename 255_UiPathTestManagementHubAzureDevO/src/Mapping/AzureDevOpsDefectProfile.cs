using AutoMapper;
using UiPath.TestManagementHub.AzureDevOps.Connector.BackgroundTasks;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Mapping;

/// <summary>
/// The hub's defect command to the background task's args, the args to the connector's defect
/// command, and that command to the synced event.
/// </summary>
public class AzureDevOpsDefectProfile : Profile
{
    public AzureDevOpsDefectProfile()
    {
        // Hub ids land in the Tm-prefixed members; Name and Description match by name.
        CreateMap<CreateConnectorDefect, AzureDevOpsCreateDefectBackgroundTaskArgs>()
            .ForMember(dest => dest.TmDefectId, opts => opts.MapFrom(src => src.Id))
            .ForMember(dest => dest.TmProjectId, opts => opts.MapFrom(src => src.ProjectId))
            .ForMember(dest => dest.TmTestCaseLogId, opts => opts.MapFrom(src => src.TestCaseLogId))
            .ForMember(dest => dest.LinkedTmRequirements, opts => opts.MapFrom(src => src.LinkedRequirements));

        CreateMap<AzureDevOpsCreateDefectBackgroundTaskArgs, CreateAzureDevOpsDefect>();

        // The synced event carries the hub's defect id.
        CreateMap<CreateAzureDevOpsDefect, ConnectorDefectSynced>()
            .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.TmDefectId));
    }
}
