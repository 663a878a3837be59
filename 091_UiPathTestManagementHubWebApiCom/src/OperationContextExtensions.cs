using System;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.WebApiCommon
{
    public static class OperationContextExtensions
    {
        /// <summary>
        /// Gives a tenant-aware entity the tenant of the operation; an operation without a tenant
        /// cannot own one.
        /// </summary>
        public static T WithTenantId<T>(this T entity, OperationContext operationContext) where T : ITenantAware
        {
            entity.TenantId = operationContext.TenantKey
                ?? throw new InvalidOperationException(ErrorCodes.OperationContextExtensions_WithTenantId_No_TenantId_in_the_current_context);
            return entity;
        }
    }
}
