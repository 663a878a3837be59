/*
 * Registers AutoMapper maps that carry user data between the persisted entity, DTOs, commands,
 * events and JSON Patch documents, and between local users and directory users. Most maps match
 * members by name. The two directory maps rename members, ignore Source, and compute the display
 * name, activation and object type.
 */
using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.AspNetCore.JsonPatch.Operations;

using UiPath.TestManagementHub.UserManagement.Abstractions.Commands;
using UiPath.TestManagementHub.UserManagement.Domain;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Abstractions.Events;
using UiPath.TestManagementHub.UserManagement.Abstractions.Extensions;

namespace UiPath.TestManagementHub.UserManagement.Mapping
{
    public class UserAuthProfile : Profile
    {
        public UserAuthProfile()
        {
            CreateMap<UserEntity, UserDto>();
            CreateMap<UserEntity, UserInfoDto>();
            CreateMap<Abstractions.Commands.CreateUser, UserEntity>();
            CreateMap<UserEntity, UserCreated>();
            CreateMap<UpdateUserRequest, UpdateUser>();
            CreateMap<UpdateUser, UserEntity>();
            CreateMap<UpdateUserInformation, UserEntity>();
            // Converts a patch written against UserDto into one typed for UserEntity; the
            // Operation map handles each of its operations.
            CreateMap<JsonPatchDocument<UserDto>, JsonPatchDocument<UserEntity>>();
            CreateMap<Operation<UserDto>, Operation<UserEntity>>();
            CreateMap<UserDto, UserActivated>();
            CreateMap<UserDto, UserActivationRequested>();

            CreateMap<UserDto, DirectoryUserDto>()
                .ForMember(dt => dt.LocalIdentifier, opt => opt.MapFrom(src => src.Id))
                .ForMember(dt => dt.Identifier, opt => opt.MapFrom(src => src.IdentityProviderId))
                .ForMember(dt => dt.IdentityName, opt => opt.MapFrom(src => src.UserName))
                .ForMember(dt => dt.DisplayName, opt => opt.MapFrom(src => string.Join(" ", new[] { src.FirstName, src.LastName }).Trim()))
                .ForMember(dt => dt.Source, opt => opt.Ignore());

            CreateMap<DirectoryUserDto, Abstractions.Commands.CreateUser>()
                .ForMember(dt => dt.IdentityProviderId, opt => opt.MapFrom(src => src.Identifier))
                .ForMember(dt => dt.UserName, opt => opt.MapFrom(src => src.IdentityName))
                .ForMember(dt => dt.IsActive, opt => opt.MapFrom(_ => true))
                .ForMember(dt => dt.Source, opt => opt.Ignore())
                .ForMember(dt => dt.ObjectType, opt => opt.MapFrom(src => src.ObjectType.ToTmUserType(src.Source)));
        }
    }
}
