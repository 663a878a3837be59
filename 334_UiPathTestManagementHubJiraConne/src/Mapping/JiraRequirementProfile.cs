/*
 * Declares the AutoMapper maps between the Jira requirement entity, its DTO and its create
 * command.
 */
using AutoMapper;

namespace UiPath.TestManagementHub.Jira.Connector.Mapping;

public class JiraRequirementProfile : Profile
{
    public JiraRequirementProfile()
    {
        CreateMap<Domain.JiraRequirementEntity, Payloads.DTOs.JiraRequirementDto>();
        CreateMap<Payloads.Commands.CreateJiraRequirement, Domain.JiraRequirementEntity>();
    }
}
