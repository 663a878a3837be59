using System;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.WebApiCommon;

/// <summary>
/// Stamps a tenant-aware entity with the tenant of the current operation.
/// </summary>
public static class OperationContextExtensions
{
    public static T WithTenantId<T>(this T entity, IOperationContextAccessor operationContextAccessor) where T : ITenantAware
        => entity.WithTenantId(operationContextAccessor.OperationContext);

    /// <summary>
    /// An operation without a tenant throws: a tenant-aware row must not be written without one.
    /// </summary>
    public static T WithTenantId<T>(this T entity, OperationContext operationContext) where T : ITenantAware
    {
        entity.TenantId = operationContext?.TenantKey
            ?? throw new InvalidOperationException(ErrorCodes.OperationContextExtensions_WithTenantId_No_TenantId_in_the_current_context);
        return entity;
    }

    /// <summary>
    /// Stamps a project-scoped entity with the project of the current operation; an operation
    /// without a project throws.
    /// </summary>
    public static T WithProjectId<T>(this T entity, IOperationContextAccessor operationContextAccessor) where T : IProjectAware
    {
        entity.ProjectId = operationContextAccessor.OperationContext?.ProjectId
            ?? throw new InvalidOperationException("No project in the current operation context.");
        return entity;
    }

    /// <summary>
    /// Records that the current user created the entity now (and, where it tracks changes, changed
    /// it now).
    /// </summary>
    public static T AsInserted<T>(this T entity, IOperationContextAccessor operationContextAccessor) where T : ICreationTracking
    {
        var now = DateTime.UtcNow;
        entity.Created = now;
        entity.CreatedBy = operationContextAccessor.OperationContext?.UserContext?.UserId;
        if (entity is IModificationTracking modification)
        {
            modification.Updated = now;
            modification.UpdatedBy = entity.CreatedBy;
        }
        return entity;
    }

    /// <summary>
    /// Records that the current user changed the entity now.
    /// </summary>
    public static T AsUpdated<T>(this T entity, IOperationContextAccessor operationContextAccessor) where T : IModificationTracking
    {
        entity.Updated = DateTime.UtcNow;
        entity.UpdatedBy = operationContextAccessor.OperationContext?.UserContext?.UserId;
        return entity;
    }

    /// <summary>
    /// Marks the entity deleted (soft delete) by the current user, now.
    /// </summary>
    public static T SetAsDeleted<T>(this T entity, IOperationContextAccessor operationContextAccessor) where T : ISoftDeletable
    {
        entity.IsDeleted = true;
        entity.Deleted = DateTime.UtcNow;
        entity.DeletedBy = operationContextAccessor.OperationContext?.UserContext?.UserId;
        return entity;
    }
}
