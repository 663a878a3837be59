/*
 * Registers the AutoMapper maps between the SAP connection entity, its create command, DTOs,
 * configuration and heatmap request types. Members with matching names map by convention, and the
 * explicit rules rename or skip members.
 */
using AutoMapper;
using System;
using UiPath.TestManagementHub.Sap.Connector.Domain;
using UiPath.TestManagementHub.Sap.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Sap.Connector.Payloads.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.Heatmap.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.Sap.Connector.Mapping
{
    public class SapConnectionProfile : Profile
    {
        public SapConnectionProfile()
        {
            CreateMap<SapConnectionEntity, SapConnectionDto>();

            CreateMap<CreateSapConnection, SapConnectionEntity>();
            // The event carries the project as ProjectId and the command stores it as TmProjectId.
            // The handler applies this map onto a command that already holds default settings.
            CreateMap<ConnectorCreated, CreateSapConnection>()
                .ForMember(dest => dest.TmProjectId, opts => opts.MapFrom(src => src.ProjectId));

            CreateMap<Capabilities, UpdateConnectorCapabilities>();
            // Password is ignored in both directions. Mapping a configuration onto an existing
            // entity leaves the stored password unchanged, and a configuration built from an
            // entity gets no password from it.
            CreateMap<SapConfiguration, SapConnectionEntity>()
                .ForMember(dest => dest.Password, opts => opts.Ignore());
            CreateMap<SapConnectionEntity, SapConfiguration>()
                .ForMember(dest => dest.Password, opts => opts.Ignore());
            // The request's User, Execution, Time, Object and Intensity values become the matching
            // ratio members.
            CreateMap<SapHeatmapSettingsRequest, SapConfiguration>()
                .ForMember(dest => dest.UserRatio, opts => opts.MapFrom(src => src.User))
                .ForMember(dest => dest.ExecutionRatio , opts => opts.MapFrom(src => src.Execution))
                .ForMember(dest => dest.TimeRatio, opts => opts.MapFrom(src => src.Time))
                .ForMember(dest => dest.ObjectRatio, opts => opts.MapFrom(src => src.Object))
                .ForMember(dest => dest.IntensityRatio, opts => opts.MapFrom(src => src.Intensity));
            CreateMap<SapConnectionDto, HeatmapSapRfcRequestDto>();
            CreateMap<SapConnectionEntity, HeatmapSapRfcRequestDto > ();
        }
    }
}
