using System.Data;

using Microsoft.EntityFrameworkCore;

using UiPath.Platform.UnifiedAudit.Client.Api.DTOs;
using UiPath.Platform.UnifiedAudit.Client.Api.Interfaces;

namespace UiPath.Platform.UnifiedAudit.Client.Api.Services;

/// <summary>
/// This client never runs the action and never writes an event. The bool overload reports success,
/// and the generic overload returns default(T).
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
        return Task.FromResult(true);
    }

    public Task ExecuteAndAuditActionAsync(
        DbContext dbContext,
        Func<Task> action,
        AuditEventDto auditEvent,
        IsolationLevel level = IsolationLevel.ReadCommitted,
        CancellationToken token = default)
    {
        return Task.CompletedTask;
    }

    public Task<T?> ExecuteAndAuditActionAsync<T>(
        DbContext dbContext,
        Func<Task<T?>> action,
        AuditEventDto auditEvent,
        IsolationLevel level = IsolationLevel.ReadCommitted,
        CancellationToken token = default)
    {
        // The caller gets default(T), for example null, never a real result, because the action is
        // not invoked.
        return Task.FromResult<T?>(default);
    }

    public Task IngestAuditEventAsync(DbContext dbContext, AuditEventDto auditEvent, CancellationToken token = default)
    {
        return Task.CompletedTask;
    }
}
