/*
 * Maps an Orchestrator folder payload to create or update folder commands, those commands to
 * FolderEntity, and the entity to FolderDto; members not configured here map by matching names.
 */
using AutoMapper;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Common.Extensions;

namespace UiPath.TestManagementHub.Orchestrator.Mapping;

public class FolderProfile : Profile
{
    public FolderProfile()
    {
        CreateMap<OrchestratorFolderDto, CreateFolder>()
            .ForMember(d => d.FolderKey, opt => opt.MapFrom(s => s.Key != Guid.Empty ? s.Key as Guid? : null))
            .ForMember(e => e.FolderId, opt => opt.MapFrom(s => s.Id));

        CreateMap<CreateFolder, FolderEntity>();
        CreateMap<FolderEntity, FolderDto>();
        CreateMap<OrchestratorFolderDto, UpdateFolder>()
            .ForMember(d => d.FolderKey, opt => opt.MapFrom(s => s.Key != Guid.Empty ? s.Key as Guid? : null))
            .ForMember(d => d.FolderId, opt => opt.MapFrom(s => s.Id))
            .Ignore(d=>d.Id);
        CreateMap<UpdateFolder, FolderEntity>();
    }
}
