/*
 * AutoMapper mappings that carry a defect through the ServiceNow connector: a connector
 * create-defect command becomes background task arguments, those become a CreateDefect command,
 * and that command is projected both to a synced event and to the API DTO.
 */
using AutoMapper;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.ServiceNow.Api.Abstractions.DTOs;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.BackgroundTasks;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Mapping
{
    public class ServiceNowDefectProfile : Profile
    {
        public ServiceNowDefectProfile()
        {
            // Test-management identifiers carry a Tm prefix on the task side, so each is mapped
            // explicitly; members with matching names map by convention.
            CreateMap<CreateConnectorDefect, ServiceNowCreateDefectBackgroundTaskArgs>()
                .ForMember(dest => dest.TmDefectId, opts => opts.MapFrom(src => src.Id))
                .ForMember(dest => dest.TmProjectId, opts => opts.MapFrom(src => src.ProjectId))
                .ForMember(dest => dest.LinkedTmRequirements, opts => opts.MapFrom(src => src.LinkedRequirements))
                .ForMember(dest => dest.TmTestCaseLogId, opts => opts.MapFrom(src => src.TestCaseLogId));

            CreateMap<ServiceNowCreateDefectBackgroundTaskArgs, CreateDefect>();
            // The synced event's Id is filled from the test-management defect id.
            CreateMap<CreateDefect, Connectors.ConnectorContract.Events.ConnectorDefectSynced>()
                .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.TmDefectId));
            CreateMap<CreateDefect, CreateDefectDto>();
        }
    }
}
