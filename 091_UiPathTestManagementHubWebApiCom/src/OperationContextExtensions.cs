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
}
