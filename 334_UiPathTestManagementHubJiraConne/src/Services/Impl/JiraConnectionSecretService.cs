/*
 * Stores Jira connection secrets per connection and user, encrypting the secret through the data
 * protection service when the base class creates or updates an entity, and decrypting it when
 * mapping back to a DTO. Every lookup matches on connection id plus a user id that falls back to
 * the current operation context's user. CreateOrUpdateAsync picks create or update from a lookup
 * that doesn't throw, while GetAsync's lookup raises a not-found error.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Jira.Connector.Domain;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Jira.Connector.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.Jira.Connector.Services.Impl;

public class JiraConnectionSecretService : BaseEntityWithIdService<JiraConnectorDbContext, JiraConnectionSecretEntity, JiraConnectionSecretDto>, IJiraConnectionSecretService
{
    private readonly IDataProtectionService _dataProtectionService;

    public JiraConnectionSecretService(IDbContextProvider<JiraConnectorDbContext> dbContextProvider, IServiceUtilities<JiraConnectionSecretService> serviceUtilities, IDataProtectionService dataProtectionService) : base(dbContextProvider, serviceUtilities)
    {
        _dataProtectionService = dataProtectionService;
    }

    public async Task<JiraConnectionSecretDto> GetAsync(Guid connectionId, Guid? userId = null)
    {
        var entity = await GetEntityAsync(connectionId, userId);
        var unprotectedEntity = await MapAndUnprotectAsync(entity);

        return unprotectedEntity;
    }

    public async Task<JiraConnectionSecretDto> CreateOrUpdateAsync(CreateOrUpdateJiraConnectionSecret createOrUpdateJCS)
    {
        // Filling the user here makes the lookup and any newly created row use the same user id.
        createOrUpdateJCS.TMUserId ??= _operationContextAccessor.OperationContext.UserContext?.UserId;

        // Passing false makes a missing row come back as null, which leads to creation instead of
        // an exception.
        var entity = await GetEntityAsync(createOrUpdateJCS.ConnectionId, createOrUpdateJCS.TMUserId, false);

        JiraConnectionSecretEntity? postActionEntity = null;

        if (entity == null)
        {
            postActionEntity = await CreateEntityAsync(createOrUpdateJCS);
        }
        else
        {
            // The existing row's Id is handed to the update so it targets the record that was
            // found.
            postActionEntity = await UpdateEntityAsync(createOrUpdateJCS, entity.Id);
        }

        // The saved entity carries the protected secret, so it is unprotected again before being
        // returned.
        var unprotectedEntity = await MapAndUnprotectAsync(postActionEntity);

        return unprotectedEntity;
    }

    /// <summary>
    /// Create and update both pass through ProtectAsync, which swaps the plain Secret for its
    /// protected form.
    /// </summary>
    protected override Task OnBeforeCreate(JiraConnectionSecretEntity entity, ICommand command)
        => ProtectAsync(entity);

    protected override Task OnBeforeUpdate(JiraConnectionSecretEntity entity, ICommand command)
        => ProtectAsync(entity);

    private async Task ProtectAsync(JiraConnectionSecretEntity entity)
    {
        if (entity != null)
        {
            entity.Secret = await _dataProtectionService.ProtectAsync(entity.Secret);
        }
    }

    private async Task<JiraConnectionSecretDto> MapAndUnprotectAsync(JiraConnectionSecretEntity entity)
    {
        var dto = MapToDto(entity);
        // The mapped DTO first holds the protected value, which is replaced here by the
        // unprotected one.
        dto.Secret = await _dataProtectionService.UnprotectAsync(entity.Secret);
        return dto;
    }

    private async Task<JiraConnectionSecretEntity> GetEntityAsync(Guid connectionId, Guid? userId = null, bool throwIfNotFound = true)
    {
        var actingUserId = userId ?? _operationContextAccessor.OperationContext.UserContext?.UserId;
        var entity = await GetDbContext().ConnectionSecrets.Where(cs => cs.ConnectionId == connectionId && cs.TMUserId == actingUserId).FirstOrDefaultAsync();
        if (entity == null && throwIfNotFound)
        {
            // The connection and user ids go into the exception so the caller can see which secret
            // was missing.
            var data = new Dictionary<string, object>()
            {
                { "connectorId", connectionId },
                { "userId", actingUserId }
            };
            throw new CustomNotFoundException(ErrorCodes.NotFound_ConnectionSecret, data);
        }

        return entity;
    }
}
