/*
 * Registers maps for user settings between requests, commands, the UserData entity, its DTO,
 * settings events and JSON Patch documents. It also repeats the UserEntity to UserDto map that
 * UserAuthProfile declares.
 */
using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.AspNetCore.JsonPatch.Operations;
using UiPath.TestManagementHub.UserManagement.Abstractions.Commands;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Abstractions.Events;
using UiPath.TestManagementHub.UserManagement.Domain;

namespace UiPath.TestManagementHub.UserManagement.Mapping;

public class UserSettingsProfile : Profile
{
    public UserSettingsProfile()
    {
        CreateMap<UserEntity, UserDto>();
        CreateMap<UserDataEntity, UserDataDto>();
        CreateMap<UpdateUserDataRequest, UpdateUserData>();
        CreateMap<UpdateUserData, UserDataEntity>()
            .ForMember(c => c.SettingsValue, opt => opt.Ignore());
        CreateMap<UserDataEntity, UserSettingsUpdated>();
        CreateMap<CreateUserData, UserDataEntity>();
        CreateMap<CreateUserData, UserSettingsCreated>();
        CreateMap<JsonPatchDocument<UserDataDto>, JsonPatchDocument<UserDataEntity>>();
        CreateMap<Operation<UserDataDto>, Operation<UserDataEntity>>();
    }
}
