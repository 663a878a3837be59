using System.Data;

using Microsoft.EntityFrameworkCore;

using UiPath.Platform.UnifiedAudit.Client.Api.DTOs;
using UiPath.Platform.UnifiedAudit.Client.Api.Interfaces;

namespace UiPath.Platform.UnifiedAudit.Client.Api.Services;

/// <summary>
/// This client runs the action but never writes an event. Each overload returns the action's own
/// result.
/// </summary>
internal class NopUnifiedAuditClient : IUnifiedAuditClient
{
    public Task<bool> ExecuteAndAuditActionAsync(
        DbContext dbContext,
        Func<Task<bool>> action,
        AuditEventDto auditEvent,
        IsolationLevel level = IsolationLevel.ReadCommitted,
        CancellationToken token = default)
    {
        return action();
    }

    public Task ExecuteAndAuditActionAsync(
        DbContext dbContext,
        Func<Task> action,
        AuditEventDto auditEvent,
        IsolationLevel level = IsolationLevel.ReadCommitted,
        CancellationToken token = default)
    {
        return action();
    }

    public Task<T?> ExecuteAndAuditActionAsync<T>(
        DbContext dbContext,
        Func<Task<T?>> action,
        AuditEventDto auditEvent,
        IsolationLevel level = IsolationLevel.ReadCommitted,
        CancellationToken token = default)
    {
        // The caller gets the action's own result; no event is written.
        return action();
    }

    public Task IngestAuditEventAsync(DbContext dbContext, AuditEventDto auditEvent, CancellationToken token = default)
    {
        return Task.CompletedTask;
    }
}
