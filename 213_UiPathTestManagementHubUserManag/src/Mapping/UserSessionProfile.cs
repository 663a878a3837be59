/*
 * Registers maps between user session commands, the session entity and its DTO. The session id is
 * called Sid on the entity and SessionId elsewhere, so each map that crosses that boundary renames
 * it explicitly.
 */
using AutoMapper;
using UiPath.TestManagementHub.UserManagement.Abstractions.Commands;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Domain;

namespace UiPath.TestManagementHub.UserManagement.Mapping;

public class UserSessionProfile : Profile
{
    public UserSessionProfile()
    {
        CreateMap<UserSessionEntity, UserSessionDto>().ForMember(d => d.SessionId,
            opt => opt.MapFrom(e => e.Sid));
        CreateMap<CreateUserSession, UpdateIdToken>();
        CreateMap<CreateUserSession, UserSessionEntity>().ForMember(e => e.Sid,
            opt => opt.MapFrom(c => c.SessionId));
        CreateMap<UpdateIdToken, UserSessionEntity>();
        CreateMap<UpdateSessionTokens, UserSessionEntity>();
    }
}
