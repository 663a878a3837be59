/*
 * Manages user records: reads single users or filtered, searched, sorted and paged lists, and
 * changes users through update, patch and access-request operations that are refused when the
 * platform is cloud-enabled. Update and patch use base-class hooks in sequence. The before-hook
 * stores the user's IsActive value in shared context data, and the after-hook compares it with the
 * new value to publish UserActivated only on an inactive-to-active change. RequestAccessAsync runs
 * its own transaction, saves the flag, publishes UserActivationRequested and then completes the
 * transaction. Batch lookups by ID or identity-provider ID fetch all matches in a single query.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;
using AutoMapper.QueryableExtensions;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.UserManagement.Abstractions.Commands;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Abstractions.Events;
using UiPath.TestManagementHub.UserManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.UserManagement.Domain;
using UiPath.TestManagementHub.UserManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using Microsoft.Extensions.Options;

namespace UiPath.TestManagementHub.UserManagement.Services.Impl;

/// <summary>
/// With the automatic unit of work turned off, RequestAccessAsync creates and completes its own
/// transaction.
/// </summary>
[UnitOfWork(false, "Disabled due to emails sent during activation request in RequestAccessAsync -> UserActivationRequested -> UserEventHandler -> SendEmailCommand -> NotificationProcessManager -> EmailSendingService")]
public sealed class UserService : BaseEntityWithIdService<UserManagementDbContext, UserEntity, UserDto>, IUserService
{
    /// <summary>
    /// Context-data key shared by the before-update and before-patch hooks, which write it, and
    /// HandleUserUpdatedAsync, which reads it.
    /// </summary>
    private const string IsActiveBeforeUpdateContextKey = "isActiveBeforeUpdate";
    /// <summary>
    /// Public so the same text can be matched elsewhere; it is the exception message thrown by
    /// ThrowIfCloudEnabled.
    /// </summary>
    public const string UserManagementRestricted = "User management is performed from Cloud Portal";

    protected override string ErrorMessageNotFound => ErrorCodes.NotFound_User;

    private readonly PlatformConfiguration _platformConfig;

    public UserService(IDbContextProvider<UserManagementDbContext> dbContextProvider, IServiceUtilities<UserService> serviceUtilities, IOptions<PlatformConfiguration> platformConfig)
        : base(dbContextProvider, serviceUtilities)
    {
        // Throws both when the options object is null and when its Value is null.
        _platformConfig = platformConfig?.Value ?? throw new ArgumentNullException(nameof(platformConfig));
    }

    public async Task<UserDto> GetUserByIdAsync(Guid userId)
    {
        var user = await GetEntityAsDtoByIdAsync(userId);
        // IsLicensed is taken from the current operation's user context when one exists, not from
        // the stored user; otherwise the mapped value is kept.
        user.IsLicensed = _operationContextAccessor.OperationContext.UserContext != null ? _operationContextAccessor.OperationContext.UserContext.IsLicensed : user.IsLicensed;
        return user;
    }

    public async Task<PagingModel<UserDto>> GetUsersAsync(UserRequestModel userRequestModel)
    {
        IQueryable<UserEntity> users = GetQueryable();

        if (userRequestModel.IsActive.HasValue)
            users = users.Where(u => u.IsActive == userRequestModel.IsActive.Value);

        if (userRequestModel.HasRequestedAccess.HasValue)
            users = users.Where(u => u.HasRequestedAccess == userRequestModel.HasRequestedAccess.Value);

        if (userRequestModel.IsAdmin.HasValue)
            users = users.Where(u => u.IsAdmin == userRequestModel.IsAdmin.Value);
        
        // A null Search gives a null length, so the comparison is false; "ab" is ignored while
        // "abc" filters users whose user name, first name, last name or email starts with "abc".
        if (userRequestModel.Search?.Length >= 3)
            users = users.Where(s => s.UserName.StartsWith(userRequestModel.Search) ||
                                     s.FirstName.StartsWith(userRequestModel.Search) ||
                                     s.LastName.StartsWith(userRequestModel.Search) ||
                                     s.Email.StartsWith(userRequestModel.Search));

        // Without OrderBy no sort is applied before paging.
        if (!string.IsNullOrWhiteSpace(userRequestModel.OrderBy))
        {
            users = users.Sort(userRequestModel.OrderBy);
        }

        // Skip and Top are applied on the query, and the page is mapped to DTOs.
        return await PagingModel<UserDto>.PagingSkipTakeAsync(_mapper, users, userRequestModel.Top, userRequestModel.Skip, CancellationToken);
    }

    protected override Task OnBeforeUpdateAndMap(UserEntity entity, ICommand command)
    {
        // Captured before mapping overwrites the entity, so the after-hook can detect activation.
        SetContextData(IsActiveBeforeUpdateContextKey, entity.IsActive);
        return Task.CompletedTask;
    }

    public async Task<UserDto> UpdateAsync(UpdateUser updateUser)
    {
        ThrowIfCloudEnabled();
        var dbEntity = await UpdateEntityAsync(updateUser, updateUser.Id);
        return MapToDto(dbEntity);
    }

    protected override Task OnAfterUpdate(UserEntity entity, ICommand command) => HandleUserUpdatedAsync(entity);

    protected override Task OnBeforePatchAndMap(UserEntity entity, ICommand command, JsonPatchDocument<UserEntity> patch)
    {
        SetContextData(IsActiveBeforeUpdateContextKey, entity.IsActive);
        return Task.CompletedTask;
    }

    protected override Task OnBeforePatch(UserEntity entity, ICommand command, JsonPatchDocument<UserEntity> patch)
    {
        // Only whether the patch touches each property is used; the patched values are discarded.
        var isActive = patch.TryGetPatchedValue(d => d.IsActive, out _);
        var hasRequestedAccess = patch.TryGetPatchedValue(d => d.HasRequestedAccess, out _);

        // Only triggers when IsActive is set but HasRequestedAccess is not being patched simultaneously.
        if (isActive && !hasRequestedAccess)
        {
            // This clears a pending access request whenever the patch sets IsActive to either true
            // or false.
            entity.HasRequestedAccess = false;
        }

        return Task.CompletedTask;
    }

    public async Task PatchAsync(PatchUser patchUser)
    {
        ThrowIfCloudEnabled();
        // The incoming patch is converted to a patch over the entity type before the base class
        // applies it.
        var patcher = Map<JsonPatchDocument<UserEntity>>(patchUser.Patch);
        await PatchEntityAsync(patchUser, patcher, patchUser.Id);
    }

    protected override Task OnAfterPatch(UserEntity entity, ICommand command, JsonPatchDocument<UserEntity> patch) => HandleUserUpdatedAsync(entity);

    private async Task HandleUserUpdatedAsync(UserEntity entity)
    {
        // Defaults to false when no value was stored, so an active user would then count as newly
        // activated; for example, false before and true after publishes, while true before and
        // after does not.
        var isActiveBeforeUpdate = GetContextDataOrDefault(IsActiveBeforeUpdateContextKey, false);

        if (entity.IsActive && !isActiveBeforeUpdate)
        {
            await PublishFromAsync<UserActivated>(MapToDto(entity));
        }
    }

    public async Task<UserDto> RequestAccessAsync(Guid id)
    {
        ThrowIfCloudEnabled();
        // The transaction is created before the lookup, so the read, the save and the publish all
        // share it.
        using var uow = CreateTransactionUow();
        var user = await FindEntityByIdAsync(id);

        // Only inactive users may request access; active users get an invalid-operation error.
        if (user.IsActive)
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.InvalidOperation_DataError, ErrorCodes.InvalidOperation_UserManagement_RequestAccess_IsActive);
        }

        user.HasRequestedAccess = true;
        // Changes are saved inside the transaction before publishing, and the transaction is
        // completed only after the publish succeeds.
        await uow.SaveChangesAsync(CancellationToken);

        var userDto = MapToDto(user);

        await PublishFromAsync<UserActivationRequested>(userDto);
        await uow.CompleteAsync(CancellationToken);

        return userDto;
    }

    public async Task<UserInfoDto> GetUserInfoByIdAsync(Guid id)
    {
        var user = await FindEntityByIdAsync(id);
        return Map<UserInfoDto>(user);
    }

    public async Task<IList<string>> GetAdminEmailAddressesAsync()
    {
        // Users with a null IsAdmin and users with an empty or null email are excluded.
        return await GetQueryable()
            .Where(x => x.IsAdmin.HasValue && x.IsAdmin.Value && !string.IsNullOrEmpty(x.Email))
            .Select(x => x.Email)
            .ToListAsync(CancellationToken);
    }

    /// <summary>
    /// Gets multiple users by their identity provider IDs
    /// </summary>
    public async Task<IEnumerable<UserDto>> GetMultipleUsersByIdentityProviderIdsAsync(IEnumerable<Guid> ids)
    {
        var mapper = _mapper;
        // The nullable IdentityProviderId is cast for comparison; IDs with no match are simply
        // absent from the result.
        var users = await GetQueryable().Where(x => ids.Contains((Guid)x.IdentityProviderId)).ToArrayAsync(CancellationToken);
        return mapper.Map<IEnumerable<UserDto>>(users);
    }

    /// <summary>
    /// Gets multiple users by their unique IDs in a single database call
    /// </summary>
    public async Task<IEnumerable<UserDto>> GetMultipleUsersByIdsAsync(IEnumerable<Guid> ids)
    {
        var mapper = _mapper;
        // Unknown IDs are skipped, and the result order is not tied to the order of the input IDs.
        var users = await GetQueryable().Where(x => ids.Contains(x.Id)).ToArrayAsync(CancellationToken);
        return mapper.Map<IEnumerable<UserDto>>(users);
    }

    private void ThrowIfCloudEnabled()
    {
        // Called at the start of UpdateAsync, PatchAsync and RequestAccessAsync, so none of these
        // writes proceeds when CloudEnabled is set.
        if (_platformConfig.CloudEnabled)
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.InvalidOperation_DataError, UserManagementRestricted);
        }
    }
}
