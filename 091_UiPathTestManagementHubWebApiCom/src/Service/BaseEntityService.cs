using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.WebApiCommon.Service;

/// <summary>
/// Base for services that keep one entity type in a DbContext and hand it out as DTOs. Creates and
/// deletes run in the unit of work that the service utilities open for the context.
/// </summary>
public abstract class BaseEntityService<TContext, TEntity, TDto, TKey>
    where TEntity : class, new()
    where TContext : DbContext
{
    protected readonly IDbContextProvider<TContext> _dbContextProvider;
    protected readonly IServiceUtilities _serviceUtilities;
    protected readonly ILogger _logger;
    protected readonly IMapper _mapper;
    protected readonly IOperationContextAccessor _operationContextAccessor;
    protected readonly SimpleServiceBus.ISimpleServiceBus _simpleServiceBus;

    protected BaseEntityService(IDbContextProvider<TContext> dbContextProvider, IServiceUtilities serviceUtilities)
    {
        _dbContextProvider = dbContextProvider ?? throw new ArgumentNullException(nameof(dbContextProvider));
        _serviceUtilities = serviceUtilities ?? throw new ArgumentNullException(nameof(serviceUtilities));
        _mapper = serviceUtilities.Mapper;
        _logger = serviceUtilities.Logger;
        _operationContextAccessor = serviceUtilities.OperationContextAccessor;
        _simpleServiceBus = serviceUtilities.ServiceBus;
    }

    /// <summary>
    /// The error code of the not-found error that lookups and deletes throw.
    /// </summary>
    protected virtual string ErrorMessageNotFound => ErrorCodes.Generic_ResponseError_NotFound;

    protected abstract Expression<Func<TEntity, bool>> GetEntityIdPredicate(TKey id);

    protected TContext GetDbContext() => _dbContextProvider.GetDbContext();

    protected virtual IQueryable<TEntity> GetQueryable() => GetEntitySet();

    protected DbSet<TEntity> GetEntitySet() => GetDbContext().Set<TEntity>();

    /// <summary>
    /// Another entity set of the same context, to add or remove its rows.
    /// </summary>
    protected DbSet<T> GetEntitySet<T>() where T : class => GetDbContext().Set<T>();

    /// <summary>
    /// Another entity set of the same context, for services that read beside their own entity.
    /// </summary>
    protected IQueryable<T> GetQueryable<T>() where T : class => GetDbContext().Set<T>();

    /// <summary>
    /// The rows of another entity set that match the predicate.
    /// </summary>
    protected IQueryable<T> GetQueryable<T>(Expression<Func<T, bool>> predicate) where T : class => GetQueryable<T>().Where(predicate);

    /// <summary>
    /// Deletes the matching rows in the database without loading them (no events, no soft delete).
    /// </summary>
    protected Task<int> SlimHardDeleteEntitiesAsync<T>(Expression<Func<T, bool>> predicate) where T : class
        => GetQueryable<T>().IgnoreQueryFilters().Where(predicate).ExecuteDeleteAsync(CancellationToken);

    /// <summary>
    /// True for a transient database fault (a deadlock, a timeout, a lost connection) that a retry
    /// may get past.
    /// </summary>
    protected static bool ShouldRetry(Exception ex) => ex.IsAnyRetryableException();

    protected IUnitOfWork CreateTransactionUow() => _serviceUtilities.CreateTransactionUow(_dbContextProvider);

    protected TDto MapToDto(TEntity entity) => _mapper.Map<TDto>(entity);

    protected T Map<T>(object source) => _mapper.Map<T>(source);

    /// <summary>
    /// Maps the source, then lets the caller set what the map does not.
    /// </summary>
    protected T Map<T>(object source, Action<T> initialize)
    {
        var result = _mapper.Map<T>(source);
        initialize?.Invoke(result);
        return result;
    }

    /// <summary>
    /// Publishes the event as it is given on the service bus.
    /// </summary>
    protected Task PublishAsync<TEvent>(TEvent @event) where TEvent : IEvent
        => _serviceUtilities.ServiceBus.Publish<TEvent>(@event);

    /// <summary>
    /// True when an entity with the given id is in the service's entity set.
    /// </summary>
    protected Task<bool> CheckEntityExistsAsync(TKey id)
        => GetQueryable().AnyAsync(GetEntityIdPredicate(id), CancellationToken);

    /// <summary>
    /// Maps the source to the event and publishes it on the service bus.
    /// </summary>
    protected Task PublishFromAsync<TEvent>(object source) where TEvent : IEvent
        => _serviceUtilities.ServiceBus.Publish<TEvent>(_mapper.Map<TEvent>(source));

    /// <summary>
    /// As above, with the mapped event completed by <paramref name="initialize"/>, when one is given, before it goes out.
    /// </summary>
    protected Task PublishFromAsync<TEvent>(object source, Action<TEvent> initialize) where TEvent : IEvent
    {
        var evt = _mapper.Map<TEvent>(source);
        initialize?.Invoke(evt);
        return _serviceUtilities.ServiceBus.Publish<TEvent>(evt);
    }

    protected CancellationToken CancellationToken => _operationContextAccessor.CancellationToken;

    /// <summary>
    /// Values that a before-hook keeps for the after-hook of the same call.
    /// </summary>
    private readonly Dictionary<string, object> _contextData = new();

    protected void SetContextData(string key, object value) => _contextData[key] = value;

    protected T GetContextDataOrDefault<T>(string key, T defaultValue = default) =>
        _contextData.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;

    /// <summary>
    /// The entity mapped to its DTO; null for a missing id unless throwNotFound is set.
    /// </summary>
    protected async Task<TDto> GetEntityAsDtoByIdAsync(TKey id, bool throwNotFound = true)
    {
        var entity = await FindEntityByIdAsync(id, throwNotFound);
        return entity == null ? default : MapToDto(entity);
    }

    /// <summary>
    /// Null for a missing id unless throwNotFound is set, which throws the not-found error instead.
    /// </summary>
    protected async Task<TEntity> FindEntityByIdAsync(TKey id, bool throwNotFound = true)
    {
        var entity = await GetQueryable().FirstOrDefaultAsync(GetEntityIdPredicate(id), _operationContextAccessor.CancellationToken);
        if (entity == null && throwNotFound)
        {
            throw new CustomNotFoundException(ErrorMessageNotFound, new KeyValuePair<string, object>("id", id));
        }

        return entity;
    }

    /// <summary>
    /// Maps the command to a new entity, gives a tenant-aware entity the current tenant, and saves it.
    /// </summary>
    protected async Task<TEntity> CreateEntityAsync(ICommand command)
    {
        using var uow = CreateTransactionUow();

        var entity = new TEntity();
        // the current user creates it now, unless the command itself says who and when
        (entity as ICreationTracking)?.AsInserted(_operationContextAccessor);
        await OnBeforeCreateAndMap(entity, command);
        _mapper.Map(command, entity);
        if (entity is ITenantAware tenantAware && _operationContextAccessor.OperationContext.TenantKey is Guid tenantKey)
        {
            tenantAware.TenantId = tenantKey;
        }

        await OnBeforeCreate(entity, command);
        GetEntitySet().Add(entity);

        await uow.CompleteAsync(_operationContextAccessor.CancellationToken);
        // The completed unit stays current in this flow until it is disposed, so it is disposed
        // before the after-hook, whose reads and writes then run outside its finished transaction.
        uow.Dispose();
        await OnAfterCreate(entity, command);
        return entity;
    }

    protected virtual Task OnBeforeCreateAndMap(TEntity entity, ICommand command) => Task.CompletedTask;

    protected virtual Task OnBeforeCreate(TEntity entity, ICommand command) => Task.CompletedTask;

    protected virtual Task OnAfterCreate(TEntity entity, ICommand command) => Task.CompletedTask;

    /// <summary>
    /// Maps the command onto the stored entity and saves it; a missing one throws the not-found
    /// error unless throwNotFound is false, when null is returned.
    /// </summary>
    protected async Task<TEntity> UpdateEntityAsync(ICommand command, TKey id, bool throwNotFound = true)
    {
        using var uow = CreateTransactionUow();

        var entity = await FindEntityByIdAsync(id, throwNotFound);
        if (entity == null)
        {
            return null;
        }

        (entity as IModificationTracking)?.AsUpdated(_operationContextAccessor);
        await OnBeforeUpdateAndMap(entity, command);
        _mapper.Map(command, entity);
        await OnBeforeUpdate(entity, command);

        await uow.CompleteAsync(_operationContextAccessor.CancellationToken);
        uow.Dispose();
        await OnAfterUpdate(entity, command);
        return entity;
    }

    protected virtual Task OnBeforeUpdateAndMap(TEntity entity, ICommand command) => Task.CompletedTask;

    protected virtual Task OnBeforeUpdate(TEntity entity, ICommand command) => Task.CompletedTask;

    protected virtual Task OnAfterUpdate(TEntity entity, ICommand command) => Task.CompletedTask;

    /// <summary>
    /// Applies the patch to the stored entity and saves it; a missing one as in UpdateEntityAsync.
    /// </summary>
    protected async Task<TEntity> PatchEntityAsync(ICommand command, JsonPatchDocument<TEntity> patch, TKey id, bool throwNotFound = true)
    {
        using var uow = CreateTransactionUow();

        var entity = await FindEntityByIdAsync(id, throwNotFound);
        if (entity == null)
        {
            return null;
        }

        (entity as IModificationTracking)?.AsUpdated(_operationContextAccessor);
        await OnBeforePatchAndMap(entity, command, patch);
        patch.ApplyTo(entity);
        await OnBeforePatch(entity, command, patch);

        await uow.CompleteAsync(_operationContextAccessor.CancellationToken);
        uow.Dispose();
        await OnAfterPatch(entity, command, patch);
        return entity;
    }

    protected virtual Task OnBeforePatchAndMap(TEntity entity, ICommand command, JsonPatchDocument<TEntity> patch) => Task.CompletedTask;

    protected virtual Task OnBeforePatch(TEntity entity, ICommand command, JsonPatchDocument<TEntity> patch) => Task.CompletedTask;

    protected virtual Task OnAfterPatch(TEntity entity, ICommand command, JsonPatchDocument<TEntity> patch) => Task.CompletedTask;

    protected virtual Task OnAfterDelete(TEntity entity, ICommand command) => Task.CompletedTask;

    /// <summary>
    /// Removes the entity with the given id (a soft-deletable one is marked deleted); a missing one throws the not-found error unless
    /// throwNotFound is false, when nothing happens.
    /// </summary>
    protected async Task DeleteEntityAsync(ICommand command, TKey id, bool throwNotFound = true)
    {
        using var uow = CreateTransactionUow();

        var entity = await FindEntityByIdAsync(id, throwNotFound);
        if (entity == null)
        {
            return;
        }

        await OnBeforeDelete(entity, command);
        if (entity is ISoftDeletable softDeletable)
        {
            softDeletable.SetAsDeleted(_operationContextAccessor);
        }
        else
        {
            GetEntitySet().Remove(entity);
        }
        await uow.CompleteAsync(_operationContextAccessor.CancellationToken);
        uow.Dispose();
        await OnAfterDelete(entity, command);
    }

    protected virtual Task OnBeforeDelete(TEntity entity, ICommand command) => Task.CompletedTask;

}
