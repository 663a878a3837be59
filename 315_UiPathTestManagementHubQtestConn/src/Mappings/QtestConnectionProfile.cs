/*
 * Registers the AutoMapper maps that move qTest connection data between the stored
 * QtestConnectionEntity, the outgoing QtestConnectionDto, the incoming commands and
 * QtestConfiguration. On the way out to the DTO, the entity's ProjectId, DefectType and
 * RequirementTypes pass through the ToInt, ToDefectTypeObject and ToRequirementTypesObject
 * extensions. On the way in from CreateOrUpdateQtestConfiguration, the matching string extensions
 * turn them back. Every map into QtestConfiguration fills EncryptedPassword from the source's
 * Password. Members not named in a ForMember are matched by AutoMapper's same-name convention.
 */
using AutoMapper;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Qtest.Api;
using UiPath.TestManagementHub.Qtest.Connector.Domain;
using UiPath.TestManagementHub.Qtest.Connector.Extensions;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Qtest.Connector.Mappings;

public class QtestConnectionProfile : Profile
{
    public QtestConnectionProfile()
    {
        CreateMap<QtestConnectionEntity, QtestConnectionDto>()
            .ForMember(dest => dest.ProjectId,
                opts => opts.MapFrom(src => src.ProjectId.ToInt()))
            .ForMember(dest => dest.DefectType,
                opts => opts.MapFrom(src => src.DefectType.ToDefectTypeObject()))
            .ForMember(dest => dest.RequirementTypes,
                opts => opts.MapFrom(src => src.RequirementTypes.ToRequirementTypesObject()));

        // TmProjectId takes the command's hub project id; the command's own string ProjectId
        // matches the entity by name.
        CreateMap<CreateQtestConnection, QtestConnectionEntity>()
            .ForMember(dest => dest.TmProjectId,
                opts => opts.MapFrom(src => src.TmProjectId));

        // The event's ProjectId is read as the hub project id and lands in the command's
        // TmProjectId, which the map above then carries onto the entity.
        CreateMap<ConnectorCreated, CreateQtestConnection>()
            .ForMember(dest => dest.TmProjectId,
                opts => opts.MapFrom(src => src.ProjectId));

        // No member overrides, so only properties whose names and types line up between the two
        // types are copied.
        CreateMap<Capabilities, UpdateConnectorCapabilities>();

        CreateMap<QtestConfigurationBase, QtestConfiguration>()
            .ForMember(dest => dest.EncryptedPassword,
                opts => opts.MapFrom(src => src.Password));

        // Password is ignored, so a configuration update never writes the command's plain password
        // onto the entity through this map. ManageTestCasesInQTest becomes true only for
        // YesNoChoice.Yes, and any other choice gives false.
        CreateMap<CreateOrUpdateQtestConfiguration, QtestConnectionEntity>()
            .ForMember(dest => dest.Password,
                opts => opts.Ignore())
            .ForMember(dest => dest.DefectType,
                opts => opts.MapFrom(src => src.DefectType.ToDefectTypeString()))
            .ForMember(dest => dest.RequirementTypes,
                opts => opts.MapFrom(src => src.RequirementTypes.ToRequirementTypesString()))
            .ForMember(dest => dest.ManageTestCasesInQTest,
                opts => opts.MapFrom(src => src.ManageTestCasesInQTest == YesNoChoice.Yes));

        CreateMap<QtestConnectionEntity, QtestConfiguration>()
            .ForMember(dest => dest.EncryptedPassword,
                opts => opts.MapFrom(src => src.Password));

        CreateMap<QtestConnectionDto, QtestConfiguration>()
            .ForMember(dest => dest.EncryptedPassword,
                opts => opts.MapFrom(src => src.Password));
    }
}
