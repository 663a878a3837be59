/*
 * Stores and reads a TenantOrchestratorExecutionSyncContext in an OperationContext's ContextData
 * under one fixed key, and from it resolves the OrchestratorExecutionSyncContext for the context's
 * TenantKey; null contexts yield null.
 */
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.Orchestrator.Services.Impl;

namespace UiPath.TestManagementHub.Orchestrator.Extensions;

public static class OperationContextExtensions
{
    public const string TenantOrchestratorExecutionSyncContext = "tenantOrchestratorExecutionSyncContext";

    public static OperationContext WithTenantExecutionSyncContext(this OperationContext context, TenantOrchestratorExecutionSyncContext syncContext)
    {
        if (context is null)
        {
            return null;
        }

        // Indexer assignment overwrites any earlier value stored under the same key.
        context.ContextData[TenantOrchestratorExecutionSyncContext] = syncContext;
        return context;
    }

    public static TenantOrchestratorExecutionSyncContext GetTenantExecutionSyncContext(this OperationContext context)
    {
        if (context is null)
        {
            return null;
        }

        context.ContextData.TryGetValue(TenantOrchestratorExecutionSyncContext, out var syncContext);
        // A missing entry leaves syncContext null, so null is returned; an entry of another type
        // makes the cast throw InvalidCastException.
        return (TenantOrchestratorExecutionSyncContext)syncContext;
    }

    public static OrchestratorExecutionSyncContext GetExecutionSyncContext(this OperationContext context)
    {
        // When context is null, GetTenantExecutionSyncContext returns null and the ?. stops before
        // context.TenantKey is read.
        return GetTenantExecutionSyncContext(context)?.TenantSynchronizationContext[context.TenantKey.Value];
    }
}
