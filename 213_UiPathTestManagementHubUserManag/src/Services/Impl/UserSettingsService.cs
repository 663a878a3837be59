/*
 * Handles reading, creating, updating and JSON-patching user settings records and maps the results
 * to DTOs, while the generic entity service base does the data work. The base calls back into the
 * after-create, after-update and after-patch hooks, and each of these publishes an event. The
 * created event comes from the incoming command, and the updated events come from the saved
 * entity. The class carries a read-only unit-of-work attribute. The existence check queries the
 * entity set directly.
 */
using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using System.Linq;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.UserManagement.Abstractions.Commands;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Abstractions.Events;
using UiPath.TestManagementHub.UserManagement.Domain;
using UiPath.TestManagementHub.UserManagement.Persistence;
using System;
using UiPath.TestManagementHub.WebApiCommon.Service;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Validators;
using Microsoft.EntityFrameworkCore;

namespace UiPath.TestManagementHub.UserManagement.Services.Impl
{
    [UnitOfWork(readOnly: true)]
    public class UserSettingsService : BaseEntityWithIdService<UserManagementDbContext, UserDataEntity, UserDataDto>, IUserSettingsService
    {
        public UserSettingsService(IDbContextProvider<UserManagementDbContext> dbContextProvider, IServiceUtilities<UserSettingsService> serviceUtilities)
            : base(dbContextProvider, serviceUtilities)
        {
        }

        protected override string ErrorMessageNotFound => ErrorCodes.NotFound_UserSettings;

        public async Task<UserDataDto> GetByUserIdAsync(Guid userId)
        {
            // The user id is used as the settings record's own primary key, so a user's settings
            // share that user's Id.
            var userSettings = await GetEntityAsDtoByIdAsync(userId, true);

            return userSettings;
        }

        public async Task<UserDataDto> UpdateAsync(UpdateUserData updateUserSettings)
        {
            var entity = await UpdateEntityAsync(updateUserSettings, updateUserSettings.Id, true);
            return MapToDto(entity);
        }

        protected override async Task OnAfterUpdate(UserDataEntity entity, ICommand command)
        {
            await PublishFromAsync<UserSettingsUpdated>(entity);
        }

        public async Task<UserDataDto> CreateAsync(CreateUserData createUserSettings)
        {
            var entity = await CreateEntityAsync(createUserSettings);
            return MapToDto(entity);
        }

        protected override async Task OnAfterCreate(UserDataEntity entity, ICommand command)
        {
            // Unlike the update and patch hooks, this event is built from the command instead of
            // from the saved entity.
            await PublishFromAsync<UserSettingsCreated>(command);
        }

        public async Task PatchAsync(PatchUserData patchUserSettings)
        {
            // The command's patch is mapped to a patch document typed on UserDataEntity so the
            // base can apply it to the loaded entity before the patch hook runs.
            var patcher = Map<JsonPatchDocument<UserDataEntity>>(patchUserSettings.Patch);
            await PatchEntityAsync(patchUserSettings, patcher, patchUserSettings.Id);
        }

        protected override Task OnAfterPatch(UserDataEntity entity, ICommand command, JsonPatchDocument<UserDataEntity> patch)
        {
            return PublishFromAsync<UserSettingsUpdated>(entity);
        }

        public async Task<bool> CheckIfUserSettingsExistAsync(Guid userId)
        {
            // Matches on the record Id, which is keyed by the user id, and passes on the service's
            // cancellation token; it returns false when no such row exists.
            var exist = await GetQueryable().AnyAsync(u => u.Id == userId, CancellationToken);
            return exist;
        }
    }
}
