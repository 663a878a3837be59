/*
 * Registers the maps that turn a connector defect command into background-task arguments, task
 * arguments into the outgoing webhook defect DTO, and attachment content into webhook attachments.
 */
using AutoMapper;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;
using UiPath.TestManagementHub.WebHook.Connector.BackgroundTasks;
using UiPath.TestManagementHub.WebHook.Connector.Domain;

namespace UiPath.TestManagementHub.WebHook.Connector.Mapping
{
    public class WebHookDefectProfile : Profile
    {
        public WebHookDefectProfile()
        {
            // The task arguments prefix Tm to the contract's names, so these four members are
            // renamed explicitly; all other members map by name.
            CreateMap<CreateConnectorDefect, WebHookCreateDefectBackgroundTaskArgs>()
                .ForMember(dest => dest.TmDefectId, opts => opts.MapFrom(src => src.Id))
                .ForMember(dest => dest.TmProjectId, opts => opts.MapFrom(src => src.ProjectId))
                .ForMember(dest => dest.LinkedTmRequirements, opts => opts.MapFrom(src => src.LinkedRequirements))
                .ForMember(dest => dest.TmTestCaseLogId, opts => opts.MapFrom(src => src.TestCaseLogId));
            
            // ContentType becomes AttachmentType; other attachment members map by name.
            CreateMap<AttachmentContentDto, WebHookAttachmentDto>()
                .ForMember(dest => dest.AttachmentType, opts => opts.MapFrom(src => src.ContentType));

            CreateMap<WebHookCreateDefectBackgroundTaskArgs, DefectWebHookDto>();
        }
    }
}
