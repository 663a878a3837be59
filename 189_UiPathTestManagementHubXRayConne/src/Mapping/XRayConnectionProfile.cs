/*
 * AutoMapper profile for XRay connections. It converts entities to DTOs, commands and events into
 * entities, and both the entity and the DTO into the JiraConfiguration that the Jira API uses.
 */
using AutoMapper;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.XRay.Connector.Domain;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;
using UiPath.TestManagementHub.XRay.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Enums;

namespace UiPath.TestManagementHub.XRay.Connector.Mapping;

public class XRayConnectionProfile : Profile
{
    public XRayConnectionProfile()
    {
        CreateMap<XRayConnectionEntity, XRayConnectionDto>();

        // The command's ProjectId becomes the entity's TmProjectId; all other members match by
        // name.
        CreateMap<CreateXRayConnection, XRayConnectionEntity>()
           .ForMember(dest => dest.TmProjectId, opts => opts.MapFrom(src => src.ProjectId));

        CreateMap<ConnectorCreated, CreateXRayConnection>();
        CreateMap<Capabilities, UpdateConnectorCapabilities>();

        // The secret members are skipped, so mapping a configuration update onto an existing
        // entity keeps its stored Token, Password, CloudApiToken and ClientSecret. Passwords reach
        // the entity through the UpdatePassword map below.
        CreateMap<CreateOrUpdateXRayConfiguration, XRayConnectionEntity>()
            .ForMember(dest => dest.Token, opts => opts.Ignore())
            .ForMember(dest => dest.Password, opts => opts.Ignore())
            .ForMember(dest => dest.CloudApiToken, opts => opts.Ignore())
            .ForMember(dest => dest.ClientSecret, opts => opts.Ignore());

        CreateMap<XRayConnectionEntity, CreateOrUpdateXRayConfiguration>();

        CreateMap<UpdatePassword, XRayConnectionEntity>();

        // Password and CloudApiToken are copied unchanged into the Encrypted members.
        // IsLegacyEncryption is true only when EncryptionType is Legacy.
        CreateMap<XRayConnectionEntity, JiraConfiguration>()
            .ForMember(dest => dest.EncryptedPassword, opts => opts.MapFrom(src => src.Password))
            .ForMember(dest => dest.EncryptedCloudApiToken, opts => opts.MapFrom(src => src.CloudApiToken))
            .ForMember(dest => dest.IsLegacyEncryption, opts => opts.MapFrom(src => src.EncryptionType == EncryptionType.Legacy));

        // Same rules as the entity map, so a DTO and the entity it came from give equal Jira
        // configurations.
        CreateMap<XRayConnectionDto, JiraConfiguration>()
            .ForMember(dest => dest.EncryptedPassword, opts => opts.MapFrom(src => src.Password))
            .ForMember(dest => dest.EncryptedCloudApiToken, opts => opts.MapFrom(src => src.CloudApiToken))
            .ForMember(dest => dest.IsLegacyEncryption, opts => opts.MapFrom(src => src.EncryptionType == EncryptionType.Legacy));
    }
}
