/*
 * Maps between the requirement entity, its DTO and its creation command, copying only members
 * whose names match.
 */
using AutoMapper;
using UiPath.TestManagementHub.Redmine.Connector.Domain;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Redmine.Connector.Mapping;

public class RedmineRequirementProfile : Profile
{
    public RedmineRequirementProfile()
    {
        CreateMap<RedmineRequirementEntity, RedmineRequirementDto>();
        CreateMap<CreateRedmineRequirement, RedmineRequirementEntity>();
    }
}
