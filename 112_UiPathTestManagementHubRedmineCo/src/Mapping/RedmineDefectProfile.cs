/*
 * Maps a hub request to create a defect into background task arguments, those arguments into the
 * Redmine create command, and that command into the synced event returned to the hub. Hub-side ids
 * carry a Tm prefix.
 */
using AutoMapper;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Redmine.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;

namespace UiPath.TestManagementHub.Redmine.Connector.Mapping;

public class RedmineDefectProfile : Profile
{
    public RedmineDefectProfile()
    {
        // The request's Id, ProjectId, TestCaseLogId and LinkedRequirements are renamed to their
        // Tm-prefixed fields. Any other members are copied by name.
        CreateMap<CreateConnectorDefect, RedmineCreateDefectBackgroundTaskArgs>()
            .ForMember(dest => dest.TmDefectId, opts => opts.MapFrom(src => src.Id))
            .ForMember(dest => dest.TmProjectId, opts => opts.MapFrom(src => src.ProjectId))
            .ForMember(dest => dest.TmTestCaseLogId, opts => opts.MapFrom(src => src.TestCaseLogId))
            .ForMember(dest => dest.LinkedTmRequirements, opts => opts.MapFrom(src => src.LinkedRequirements));

        CreateMap<RedmineCreateDefectBackgroundTaskArgs, CreateRedmineDefect>();
        // The event's Id is taken from TmDefectId, so it names the hub's defect and not the
        // Redmine issue.
        CreateMap<CreateRedmineDefect, ConnectorDefectSynced>()
            .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.TmDefectId));
    }
}
