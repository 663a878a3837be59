/*
 * Runs a caller's database action and writes an audit event through the same DbContext, so that
 * when this client opens the transaction, the action's changes and the event row commit or roll
 * back together. Each public method first validates the event, which throws before any action
 * runs. When a transaction is already open on the context, the action and the insert run inside
 * it, and commit and rollback are left to that transaction's owner. SaveAuditEventAsync is the one
 * insert path for every method.
 */
using System.Data;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

using UiPath.Platform.UnifiedAudit.Client.Api.DTOs;
using UiPath.Platform.UnifiedAudit.Client.Api.Interfaces;
using UiPath.Platform.UnifiedAudit.Client.Api.Mappers;
using UiPath.Platform.UnifiedAudit.Client.Api.Validators;
using UiPath.Platform.UnifiedAudit.Client.EntityFrameworkCore;
using UiPath.Platform.UnifiedAudit.Client.EntityFrameworkCore.Entities;

namespace UiPath.Platform.UnifiedAudit.Client.Api.Services;

internal class UnifiedAuditClient : IUnifiedAuditClient
{
    public async Task<bool> ExecuteAndAuditActionAsync(
        DbContext dbContext,
        Func<Task<bool>> action,
        AuditEventDto auditEvent,
        IsolationLevel level,
        CancellationToken token)
    {
        AuditEventValidator.Validate(auditEvent);

        // An open transaction belongs to the caller, so nothing is committed or rolled back here
        // and no execution strategy wraps the call; the event is written only on true, and the
        // result is returned unchanged.
        if (dbContext.Database.CurrentTransaction != null)
        {
            var result = await action();
            if (result)
            {
                await SaveAuditEventAsync(dbContext, auditEvent.ToEntity(), token);
            }

            return result;
        }

        var transactionCommitted = false;
        // The execution strategy may rerun this whole lambda on a transient failure, so each
        // attempt opens a fresh transaction and reruns the action; the captured flag carries the
        // outcome out because this ExecuteAsync call returns no value.
        await dbContext.Database.CreateExecutionStrategy().ExecuteAsync(async () =>
        {
            await using var transaction = await dbContext.Database.BeginTransactionAsync(level, token);
            try
            {
                var result = await action();
                if (result)
                {
                    await SaveAuditEventAsync(dbContext, auditEvent.ToEntity(), token);
                    await transaction.CommitAsync(token);
                    transactionCommitted = true;
                }
                else
                {
                    // Rolling back on false discards whatever the action wrote, so false leaves
                    // neither its changes nor an audit row, and the method returns false.
                    await transaction.RollbackAsync(token);
                    transactionCommitted = false;
                }
            }
            catch (Exception)
            {
                // Rolling back before the rethrow leaves nothing from the failed attempt; the
                // exception then reaches the execution strategy and the caller.
                await transaction.RollbackAsync(token);
                transactionCommitted = false;
                throw;
            }
        });

        return transactionCommitted;
    }

    public async Task ExecuteAndAuditActionAsync(
        DbContext dbContext,
        Func<Task> action,
        AuditEventDto auditEvent,
        IsolationLevel level,
        CancellationToken token)
    {
        AuditEventValidator.Validate(auditEvent);

        // With no result to test, the event is written whenever the action completes without
        // throwing.
        if (dbContext.Database.CurrentTransaction != null)
        {
            await action();
            await SaveAuditEventAsync(dbContext, auditEvent.ToEntity(), token);

            return;
        }

        await dbContext.Database.CreateExecutionStrategy().ExecuteAsync(async () =>
        {
            await using var transaction = await dbContext.Database.BeginTransactionAsync(level, token);
            try
            {
                await action();
                await SaveAuditEventAsync(dbContext, auditEvent.ToEntity(), token);
                await transaction.CommitAsync(token);
            }
            catch (Exception)
            {
                await transaction.RollbackAsync(token);
                throw;
            }
        });
    }

    /// <summary>
    /// The event is written whatever the action returns, null included.
    /// </summary>
    public async Task<T?> ExecuteAndAuditActionAsync<T>(
        DbContext dbContext,
        Func<Task<T?>> action,
        AuditEventDto auditEvent,
        IsolationLevel level,
        CancellationToken token)
    {
        AuditEventValidator.Validate(auditEvent);

        if (dbContext.Database.CurrentTransaction != null)
        {
            var result = await action();
            await SaveAuditEventAsync(dbContext, auditEvent.ToEntity(), token);

            return result;
        }

        // This ExecuteAsync overload passes the lambda's return value through, so no flag is
        // needed.
        return await dbContext.Database.CreateExecutionStrategy().ExecuteAsync(async () =>
        {
            await using var transaction = await dbContext.Database.BeginTransactionAsync(level, token);
            try
            {
                var result = await action();
                await SaveAuditEventAsync(dbContext, auditEvent.ToEntity(), token);
                await transaction.CommitAsync(token);

                return result;
            }
            catch (Exception)
            {
                await transaction.RollbackAsync(token);
                throw;
            }
        });
    }

    /// <summary>
    /// Writes the event with no action and no transaction of its own: it joins a transaction
    /// already open on the context, or else runs as a single statement.
    /// </summary>
    public Task IngestAuditEventAsync(DbContext dbContext, AuditEventDto auditEvent, CancellationToken token)
    {
        AuditEventValidator.Validate(auditEvent);

        return SaveAuditEventAsync(dbContext, auditEvent.ToEntity(), token);
    }

    private static Task SaveAuditEventAsync(DbContext context, UnifiedAuditEvent auditEvent, CancellationToken token)
    {
        // The schema name goes into the SQL text, not a parameter; with schema audit the target is
        // [audit].[UnifiedAuditEvents].
        var schema = context.Model.GetDefaultSchema();
        if (!context.Database.IsSqlite())
        {
            return context.Database.ExecuteSqlRawAsync(@$"INSERT INTO [{schema}].[UnifiedAuditEvents]
            ([Id], [CreatedOn], [Version], [State], [OrganizationId], [OrganizationName], [TenantId], [TenantName],
             [ActorId], [ActorName], [ActorEmail], [EventType], [EventSource], [EventTarget], [EventDetails])
            VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14)",
                auditEvent.Id, auditEvent.CreatedOn, auditEvent.Version, auditEvent.State,
                auditEvent.OrganizationId, auditEvent.OrganizationName, auditEvent.TenantId, auditEvent.TenantName,
                auditEvent.ActorId, auditEvent.ActorName, auditEvent.ActorEmail, auditEvent.EventType,
                auditEvent.EventSource, auditEvent.EventTarget, auditEvent.EventDetails);
        }

        return context.Database.ExecuteSqlRawAsync(@"INSERT INTO [UnifiedAuditEvents]
            ([Id], [CreatedOn], [Version], [State], [OrganizationId], [OrganizationName], [TenantId], [TenantName],
             [ActorId], [ActorName], [ActorEmail], [EventType], [EventSource], [EventTarget], [EventDetails])
            VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14)",
            auditEvent.Id, auditEvent.CreatedOn, auditEvent.Version, auditEvent.State,
            auditEvent.OrganizationId, auditEvent.OrganizationName, auditEvent.TenantId, auditEvent.TenantName,
            auditEvent.ActorId, auditEvent.ActorName, auditEvent.ActorEmail, auditEvent.EventType,
            auditEvent.EventSource, auditEvent.EventTarget, auditEvent.EventDetails);
    }
}
