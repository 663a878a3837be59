/*
 * Registers name-for-name AutoMapper conversions for connection secrets: entity to DTO for output,
 * and the create-or-update command to entity for storage.
 */
using AutoMapper;
using UiPath.TestManagementHub.Jira.Connector.Domain;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Jira.Connector.Mapping;

public class JiraConnectionSecretProfile : Profile
{
    public JiraConnectionSecretProfile()
    {
        CreateMap<JiraConnectionSecretEntity, JiraConnectionSecretDto>();
        CreateMap<CreateOrUpdateJiraConnectionSecret, JiraConnectionSecretEntity>();
    }
}
