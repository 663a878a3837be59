/*
 * Declares the audit client contract: run a caller's action and record an audit event against the
 * caller's DbContext, or only ingest an event.
 */
using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using UiPath.Platform.UnifiedAudit.Client.Api.DTOs;

namespace UiPath.Platform.UnifiedAudit.Client.Api.Interfaces;

public interface IUnifiedAuditClient
{
    /// <summary>
    /// The three overloads differ only in what the action returns: bool, nothing, or any T. Each
    /// takes the context, the action, the event, an isolation level defaulting to ReadCommitted,
    /// and an optional cancellation token.
    /// </summary>
    Task<bool> ExecuteAndAuditActionAsync(
        DbContext dbContext,
        Func<Task<bool>> action,
        AuditEventDto auditEvent,
        IsolationLevel level = IsolationLevel.ReadCommitted,
        CancellationToken token = default);

    Task ExecuteAndAuditActionAsync(
        DbContext dbContext,
        Func<Task> action,
        AuditEventDto auditEvent,
        IsolationLevel level = IsolationLevel.ReadCommitted,
        CancellationToken token = default);

    Task<T> ExecuteAndAuditActionAsync<T>(
        DbContext dbContext,
        Func<Task<T>> action,
        AuditEventDto auditEvent,
        IsolationLevel level = IsolationLevel.ReadCommitted,
        CancellationToken token = default);

    /// <summary>
    /// Takes no action or isolation level, only the context, the event and a token.
    /// </summary>
    Task IngestAuditEventAsync(
        DbContext dbContext,
        AuditEventDto auditEvent,
        CancellationToken token = default);
}
