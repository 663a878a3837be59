using AutoMapper;
using UiPath.TestManagementHub.AISolutions.Abstractions.Commands;
using UiPath.TestManagementHub.AISolutions.Abstractions.DTOs;
using UiPath.TestManagementHub.AISolutions.Domain;

namespace UiPath.TestManagementHub.AISolutions.Mapping;

/// <summary>
/// Maps the activity commands onto the entity and the entity onto its DTO.
/// </summary>
public class AISolutionsProfile : Profile
{
    public AISolutionsProfile()
    {
        CreateMap<LlmActivityEntity, LlmActivityDto>();

        CreateMap<CreateLlmActivityCommand, LlmActivityEntity>();

        // The id selects the row; the command changes only its status and response.
        CreateMap<UpdateLlmActivityCommand, LlmActivityEntity>()
            .ForMember(entity => entity.Id, opt => opt.Ignore());
    }
}
