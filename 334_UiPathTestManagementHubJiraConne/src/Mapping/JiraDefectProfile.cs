/*
 * Declares the AutoMapper maps the Jira defect flow relies on. A connector command becomes
 * background-task arguments, the arguments become a create command, and Jira issue data becomes an
 * update command. Create and update commands both feed the ConnectorDefectSynced event. Where
 * names differ between the test-management side and the Jira side, ForMember renames them.
 */
using AutoMapper;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Jira.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Jira.Connector.Domain;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.JiraApi.Serialization.Get;
using CoreConnectorDefectCommands = UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;

namespace UiPath.TestManagementHub.Jira.Connector.Mapping;

public class JiraDefectProfile : Profile
{
    public JiraDefectProfile()
    {
        CreateMap<CreateJiraDefect, JiraDefectEntity>();
        CreateMap<UpdateJiraDefect, JiraDefectEntity>();
        CreateMap<JiraDefectEntity, JiraDefectDto>();

        // The issue's Id and Key land in JiraId and JiraKey, and Id is marked ignored, so the Jira
        // issue id is kept out of the local record id.
        CreateMap<JiraIssue, UpdateJiraDefect>()
            .ForMember(dest => dest.JiraId, opts => opts.MapFrom(src => src.Id))
            .ForMember(dest => dest.JiraKey, opts => opts.MapFrom(src => src.Key))
            .Ignore(dest => dest.Id);
        
        // The incoming defect Id becomes TmDefectId and Id itself is ignored, so test-management
        // ids are kept apart from the Jira-side ids.
        CreateMap<CoreConnectorDefectCommands.CreateConnectorDefect, JiraCreateDefectBackgroundTaskArgs>()
            .ForMember(dest => dest.TmDefectId, opts => opts.MapFrom(src => src.Id))
            .ForMember(dest => dest.TmProjectId, opts => opts.MapFrom(src => src.ProjectId))
            .ForMember(dest => dest.TmTestCaseLogId, opts => opts.MapFrom(src => src.TestCaseLogId))
            .Ignore(dest => dest.Id);

        CreateMap<JiraCreateDefectBackgroundTaskArgs, CreateJiraDefect>();

        // TmDefectId is mapped back to Id, so the event names the test-management defect that the
        // earlier steps stored as TmDefectId.
        CreateMap<CreateJiraDefect, ConnectorDefectSynced>()
            .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.TmDefectId));
        CreateMap<UpdateJiraDefect, ConnectorDefectSynced>()
            .ForMember(dest => dest.Key, opts => opts.MapFrom(src => src.JiraKey));

        CreateMap<JiraDefectRequirementEntity, JiraDefectRequirementDto>();

        CreateMap<JiraDefectDto, CreateJiraDefectRequirements>()
            .ForMember(dest => dest.DefectId, opts => opts.MapFrom(src => src.Id));
        // LinkedRequirements supplies RequirementIds, while the map just above fills DefectId from
        // the DTO's Id.
        CreateMap<CreateJiraDefect, CreateJiraDefectRequirements>()
            .ForMember(dest => dest.RequirementIds, opts => opts.MapFrom(src => src.LinkedRequirements));
    }
}
