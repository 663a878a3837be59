/*
 * Sets up the AutoMapper conversions between Jira connection commands, the stored connection
 * entity, its DTO and the configuration type that carries the encrypted credentials. Members with
 * the same name are copied by convention, and ForMember covers only the names that differ or must
 * be skipped. Connector events become creation commands, and those commands become entities.
 * Entities and DTOs both become a JiraConfiguration in the same way.
 */
using AutoMapper;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Jira.Connector.Domain;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Enums;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Jira.Connector.Mapping;

public class JiraConnectionProfile : Profile
{
    public JiraConnectionProfile()
    {
        CreateMap<JiraConnectionEntity, JiraConnectionDto>();

        // ProjectId has no same-named member on the entity, so without this line TmProjectId would
        // stay Guid.Empty.
        CreateMap<CreateJiraConnection, JiraConnectionEntity>()
            .ForMember(dest => dest.TmProjectId, opts => opts.MapFrom(src => src.ProjectId));

        CreateMap<ConnectorCreated, CreateJiraConnection>();

        CreateMap<Capabilities, UpdateConnectorCapabilities>();

        // Password and CloudApiToken are skipped. When mapping onto an existing entity, they keep
        // their stored values. On a new entity they stay null.
        CreateMap<CreateOrUpdateJiraConfiguration, JiraConnectionEntity>()
            .ForMember(dest => dest.Password, opts => opts.Ignore())
            .ForMember(dest => dest.CloudApiToken, opts => opts.Ignore());

        // Copies Id, Password and EncryptionType by name, leaving the configuration fields to the
        // other mappings.
        CreateMap<UpdatePassword, JiraConnectionEntity>();

        // The stored Password and CloudApiToken are placed in the Encrypted members as they are.
        // IsLegacyEncryption is true only for EncryptionType.Legacy, so every other value maps to
        // false.
        CreateMap<JiraConnectionEntity, JiraConfiguration>()
            .ForMember(dest => dest.EncryptedPassword, opts => opts.MapFrom(src => src.Password))
            .ForMember(dest => dest.EncryptedCloudApiToken, opts => opts.MapFrom(src => src.CloudApiToken))
            .ForMember(dest => dest.IsLegacyEncryption, opts => opts.MapFrom(src => src.EncryptionType == EncryptionType.Legacy));

        // Same rules as the entity mapping above, so a DTO and an entity with equal fields give
        // equal configurations.
        CreateMap<JiraConnectionDto, JiraConfiguration>()
            .ForMember(dest => dest.EncryptedPassword, opts => opts.MapFrom(src => src.Password))
            .ForMember(dest => dest.EncryptedCloudApiToken, opts => opts.MapFrom(src => src.CloudApiToken))
            .ForMember(dest => dest.IsLegacyEncryption, opts => opts.MapFrom(src => src.EncryptionType == EncryptionType.Legacy));

        // Only AuthSecret matches by name, so ConnectorId keeps its default unless the caller sets
        // it afterwards.
        CreateMap<ConnectorAuthorizationDto, AuthorizeConnector>();
    }
}
