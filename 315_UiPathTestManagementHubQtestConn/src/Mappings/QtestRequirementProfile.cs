/*
 * Maps the requirement create command to its entity and the entity to its DTO, copying members
 * only where names match and adding no custom rules.
 */
using AutoMapper;
using UiPath.TestManagementHub.Qtest.Connector.Domain;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Qtest.Connector.Mappings;

public class QtestRequirementProfile : Profile
{
    public QtestRequirementProfile()
    {
        CreateMap<CreateQtestRequirement, QtestRequirementEntity>();
        CreateMap<QtestRequirementEntity, QtestRequirementDto>();
    }
}
