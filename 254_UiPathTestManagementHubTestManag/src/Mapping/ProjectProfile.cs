/*
 * Registers AutoMapper maps for projects. Requests become create and update commands, commands
 * become ProjectEntity and project events, and the entity becomes the current and legacy DTOs.
 */
using AutoMapper;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

public class ProjectProfile : Profile
{
    public ProjectProfile()
    {
        CreateMap<ProjectEntity, ProjectDto>();
        // ReverseMap also registers ProjectEntity to UpdateProject, so an update command can be
        // built from a stored project.
        CreateMap<UpdateProject, ProjectEntity>().ReverseMap();
        CreateMap<CreateProjectRequest, CreateProject>();
        CreateMap<CreateProject, ProjectEntity>();
        CreateMap<CreateProject, ProjectCreated>();
        CreateMap<UpdateProjectRequest, UpdateProject>();   
        CreateMap<UpdateProject, ProjectUpdated>();   
        CreateMap<DeleteProject, ProjectDeleted>();   
        CreateMap<ProjectEntity, ProjectLegacyDto>();   

        // The mapping leaves the settings Id untouched and writes the command's Id into ProjectId.
        CreateMap<CreateProjectSettings, ProjectSettingsEntity>()
            .ForMember(db => db.Id, opt => opt.Ignore())
            .ForMember(db => db.ProjectId, opt => opt.MapFrom(cmd => cmd.Id));
    }
}
