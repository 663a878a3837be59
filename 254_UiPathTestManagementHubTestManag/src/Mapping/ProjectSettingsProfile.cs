/*
 * Registers AutoMapper maps for project settings. A ProjectCreated event becomes
 * CreateProjectSettings and then a ProjectSettingsEntity; update requests become commands applied
 * to the entity, and the entity maps to its DTO.
 */
using AutoMapper;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

public class ProjectSettingsProfile : Profile
{
    public ProjectSettingsProfile()
    {
        // The entity Id is never written here; the command's Id fills ProjectId instead, matching
        // the rule in the project maps.
        CreateMap<CreateProjectSettings, ProjectSettingsEntity>()
            .ForMember(db => db.Id, opt => opt.Ignore())
            .ForMember(db => db.ProjectId, opt => opt.MapFrom(cmd => cmd.Id));
        
        CreateMap<ProjectSettingsEntity, ProjectSettingsDto>();
        CreateMap<ProjectCreated, CreateProjectSettings>();

        CreateMap<UpdateProjectSettingsRequest, UpdateProjectSetting>();
        CreateMap<UpdateProjectSetting, ProjectSettingsEntity>();
    }
}
